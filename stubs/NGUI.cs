// Stand-in for NGUI's widgets, which can't be had here: only the members the game's scripts call.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
    public string spriteName;
    public float alpha = 1;
}
