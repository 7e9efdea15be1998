/*
 * Saves the screen size at Start and compares it every frame. When the width or height changes, it
 * stores the new size and calls adjustItems once for that change.
 */
using UnityEngine;

public class CanvasScript : MonoBehaviour {

    private float mLastScreenWidth;

    private float mLastScreenHeight;

    public static CanvasScript Instance;

    private void Awake()
    {

        Instance = this;

    }

    // Use this for initialization
    void Start()
    {

        // Saving the size here stops the first Update from treating the starting size as a change.
        mLastScreenWidth = Screen.width;

        mLastScreenHeight = Screen.height;
    }

    // Update is called once per frame

    void Update()
    {

        if (mLastScreenWidth != Screen.width || mLastScreenHeight != Screen.height)
        {

            mLastScreenWidth = Screen.width;

            mLastScreenHeight = Screen.height;

            adjustItems();

        }
    }

    public void adjustItems()
    {


    }




}
