/*
 * Places an arrow and name label at the screen edge, pointing toward a tracked player who is off
 * screen. The guide is hidden when the player is on screen, dead or unset. It moves only when
 * UpdatePosition is called after Init has set the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionGuide : MonoBehaviour
{
    public Camera camera;
    [SerializeField] Text nameText;

    BallHolderController target;

    public void Init(BallHolderController player, Color color)
    {
        target = player;
        nameText.text = $"▲\n{player.PlayerName}";
        nameText.color = color;
    }

    public void UpdatePosition()
    {
        if (null == target || target.isDead)
        {
            transform.position = Vector3.one * -10000;
            return;
        }

        Vector2 pos = RectTransformUtility.WorldToScreenPoint(camera, this.target.transform.position);

        // The angle is measured from screen center toward the player, using the position before
        // clamping. A player straight above center gives 0 and the arrow points up; a player to
        // the right gives a negative angle.
        float angle = Mathf.Atan2(-pos.x + Screen.width * 0.5f, pos.y - Screen.height * 0.5f);

        // check clamp pos
        if (0 < pos.x && pos.x < Screen.width
            && 0 < pos.y && pos.y < Screen.height)
        {
            // on display : hide arrow
            pos.x = -1000;
            pos.y = -1000;
        }
        else
        {
            // clamp arrow pos
            pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
            // The vertical clamp keeps the arrow within the middle 80% of the screen height.
            pos.y = Mathf.Clamp(pos.y, Screen.height * 0.1f, Screen.height * 0.9f);
        }

        // move arrow
        transform.position = pos;
        transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
    }
}
