/*
 * Picks, colours and shows character skins. It builds Model instances either from the prefab array
 * or from the user's saved selection, and tints them from the Colors palette. The result goes to
 * the player state, and a shrink-and-grow swap plays on the title viewer. The chosen skin is saved
 * through the user skin settings object, while the chosen colour goes to a separate key-value
 * store opened on first use.
 */
using UnityEngine;
using DG.Tweening;
using System;
using HyperCasual;
using HyperCasual.Storages;
using System.Collections;

/// <summary>
/// スキン着せ替え機能
/// </summary>
public class SkinManager : SingletonMonoBehaviour<SkinManager>
{
    [SerializeField] PlayerStateController PlayerState;
    [SerializeField] Transform TitleSkinViewer;
    [SerializeField] Model[] SkinPrefabs;

    public Color[] Colors;

    Lazy<KeyValueStore> kvs = new Lazy<KeyValueStore>(() => { return KeyValueStore.Get("SkinManagerSetting"); });

    void Start()
    {
        var skin = GetSelectedSkin();
        // At startup a stored colour wins. With none stored, the skin keeps the colour it reports
        // from GetColor.
        ChangeSkin(skin, GetSelectedColor(skin.GetColor()));
    }

    public Model GetRandomSkin()
    {
        int randSkin = UnityEngine.Random.Range(0, SkinPrefabs.Length);
        int randColor = UnityEngine.Random.Range(0, Colors.Length);
        return GetSkin(randSkin, randColor);
    }

    /// <summary>
    /// Rank limits the draw to the first prefabs: rank 2 or lower uses indices 0–7, ranks 3 to 6
    /// use 0–18, and higher ranks use all of them. Rank 4 gives Random.Range(0, 19), an index from
    /// 0 to 18, since the int upper bound is exclusive. The middle tier needs at least 19 prefabs.
    /// </summary>
    public Model GetRandomSkin(int rank)
    {
        int skinCount = 0;

        if (rank <= 2)
        {
            skinCount = 8;
        }
        else if (rank <= 6)
        {
            skinCount = 19;
        }
        else
        {
            skinCount = SkinPrefabs.Length;
        }

        int randSkin = UnityEngine.Random.Range(0, skinCount);
        int randColor = UnityEngine.Random.Range(0, Colors.Length);
        return GetSkin(randSkin, randColor);
    }

    /// <summary>
    /// Each call instantiates a new copy, and the caller is responsible for that object.
    /// </summary>
    public Model GetSkin(int skinIndex, int colorIndex)
    {
        var skin = Instantiate(SkinPrefabs[skinIndex]);
        skin.SetColor(Colors[colorIndex]);
        return skin;
    }

    public Model GetSelectedSkin()
    {
        var skinData = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSelectedSkin("Character").Obj as SkinData;
        // With no selection, or a selection whose prefab is missing, this falls back to the first
        // skin of the Character group.
        if (skinData == null || skinData.SkinPrefab == null)
        {
            skinData = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character").Skins[0].Obj as SkinData;
        }

        return Instantiate(skinData.SkinPrefab);
    }

    public Color GetColorByIndex(int idx)
    {
        // Wraps the index around the palette: with 5 colours, idx 7 gives colour 2. idx must be
        // non-negative, because C# % keeps the sign.
        return Colors[idx % Colors.Length];
    }

    public Color GetSelectedColor(Color defColor)
    {
        if (!kvs.Value.HasKey("selectedColor"))
        {
            return defColor;
        }
        else
        {
            return kvs.Value.Get<Color>("selectedColor");
        }
    }

    public void SelectSkin(HyperCasual.User.Skin skin, Color color)
    {
        SettingsObject<HyperCasual.User.SkinManager>.Instance.SelectSkin(skin);
        kvs.Value.Set("selectedColor", color);
        kvs.Value.Save();
    }

    public void ChangeSkin(Model model, Color color)
    {
        model.SetColor(color);
        PlayerState.ChangeSkin(model);
        StartCoroutine(SkinChangeAnimation(model));
    }

    IEnumerator SkinChangeAnimation(Model model)
    {
        // Shrinks the viewer before removing the old model. When the viewer is empty, the same 0.3
        // s wait keeps the new model appearing at the same moment either way.
        if (TitleSkinViewer.childCount != 0)
        {
            TitleSkinViewer.transform.DOScaleY(0f, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleX(0f, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleZ(0f, 0.3f).SetEase(Ease.InCubic);
            yield return new WaitForSeconds(0.3f);
            Destroy(TitleSkinViewer.GetChild(0).gameObject);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }

        // The copy is parented without keeping its world position, so it sits at the viewer's
        // local origin. It then grows back to scale 1 with the viewer.
        Model titleModel = Instantiate(model, TitleSkinViewer, false);

        TitleSkinViewer.transform.DOScaleY(1f, 1.3f).SetEase(Ease.OutElastic);
        TitleSkinViewer.transform.DOScaleX(1f, 0.7f).SetEase(Ease.OutQuint);
        TitleSkinViewer.transform.DOScaleZ(1f, 0.7f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.4f);
    }

    /// <summary>
    /// Unity also calls a public Reset on a component when it is reset in the editor. This clears
    /// the stored colour, so the skin's own colour is used at the next Start.
    /// </summary>
    [ContextMenu("Reset")]
    public void Reset()
    {
        kvs.Value.RemoveAll();
        kvs.Value.Save();
    }
}
