// Stand-in for 2D Toolkit (tk2d): only the members that the game's scripts and the example call.
// Nothing is drawn; a sprite keeps its colour and the size its sprite definition would give.
using UnityEngine;

public class tk2dSprite : Component {
    public Color color = new Color(1f, 1f, 1f);
    public Vector3 size;

    /// <summary>
    /// The sprite's bounds in its own space, so the transform's scale is not applied.
    /// </summary>
    public Bounds GetBounds() {
        return new Bounds { size = size };
    }
}

public class tk2dSpriteAnimator : Component {
    public tk2dSprite Sprite => GetComponent<tk2dSprite>();
}

public class tk2dTextMesh : Component {
    public string text = "";
    public Color color = new Color(1f, 1f, 1f);
}

public class tk2dCamera : Component {
    public int nativeResolutionWidth;
    public int nativeResolutionHeight;
}
