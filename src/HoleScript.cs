/*
 * Sets the hole's Y to StartHoleYPos on Awake. Each frame it mirrors the current Y into
 * HoleTopYPos and moves the shadow sprite to the hole's X and Y, keeping the shadow's own Z.
 */
using UnityEngine;

public class HoleScript : MonoBehaviour
{
    public float StartHoleYPos;

    public tk2dSprite shadowSprite;

    public float HoleTopYPos
    {
        get
        {
            return this.holeTopYPos;
        }
        set
        {
            this.holeTopYPos = value;
        }
    }

    private void Awake()
    {
        base.gameObject.transform.position = new Vector3(base.gameObject.transform.position.x, this.StartHoleYPos, base.gameObject.transform.position.z);
        this.holeTopYPos = base.gameObject.transform.position.y;
    }

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Overwrites anything set through HoleTopYPos, so a set value lasts only until the next
        // Update.
        holeTopYPos = base.gameObject.transform.position.y;

        Vector3 holePos = base.gameObject.transform.position;
        this.shadowSprite.gameObject.transform.position = new Vector3(holePos.x, holePos.y, this.shadowSprite.gameObject.transform.position.z);
    }

    private float holeTopYPos;
}
