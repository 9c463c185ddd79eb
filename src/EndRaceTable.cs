/*
 * Fills one row of the end-of-race table: under the child named "racer" followed by pos it sets
 * the icon sprite and writes the race time and best lap, both formatted by MathExt.formatTime.
 */
using UnityEngine;

public class EndRaceTable : MonoBehaviour
{

    public void setTime(int pos, float time, float best, string spriteName)
    {
        transform.FindChild("racer" + pos).FindChild("ico").GetComponent<UISprite>().spriteName = spriteName;
        transform.FindChild("racer" + pos).FindChild("lbl_time").GetComponent<UILabel>().text = MathExt.formatTime(time);
        transform.FindChild("racer" + pos).FindChild("lbl_bestlap").GetComponent<UILabel>().text = MathExt.formatTime(best);
    }
}
