/*
 * Fills one key/value row by writing both strings to its labels exactly as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticsElement : MonoBehaviour
{
    [SerializeField] Text Key;
    [SerializeField] Text Value;

    /// <summary>
    /// UI情報を更新する
    /// </summary>
    public void UpdateStatus(string key, string value)
    {
        Key.text = key;
        Value.text = value;
    }
}
