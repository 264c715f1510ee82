// Stand-in for NGUI's UISprite: only the sprite's name, which picks what it shows. Nothing is drawn.
using UnityEngine;

public class UISprite : Component {
    public string spriteName = "";
}
