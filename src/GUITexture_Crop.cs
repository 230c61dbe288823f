using UnityEngine;

/// <summary>
/// Crops a private copy of the GUITexture's texture, leaving the assigned asset untouched.
/// </summary>
[RequireComponent(typeof(GUITexture))]
public class GUITexture_Crop : MonoBehaviour {

    private int prevW = -1;
    private int prevH = -1;
    private int prevX = -1;
    private int prevY = -1;
    public int x;
    public int y;
    public int width;
    public int height;

    private Texture2D baseTexture;
    private Texture2D newTexture;

    // Use this for initialization
    void Start()
    {

        if (!guiTexture.texture)
        {
            Debug.LogError("GUITexture_Crop require a texture to be set in the GUITexture component!");
            enabled = false;
            return;
        }
        baseTexture = (Texture2D)guiTexture.texture;
        // Copied so that Resize and SetPixels never alter the shared base texture.
        newTexture = Instantiate(baseTexture);
        guiTexture.texture = newTexture;
    }

    // Update is called once per frame
    void Update()
    {

        // The previous values start at -1, so the first Update always crops. The sums x+width and
        // y+height are tracked with x and y, so x 10, width 20 changing to x 20, width 10 recrops.
        if (x + width != prevW || y + height != prevH || x != prevX || y != prevY)
        {

            // Do some basic bounds check on the pixel data
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }


            // Recheck is there was an out of bounds in an attempt to do the crop anyway
            if (x + width != prevW || y + height != prevH || x != prevX || y != prevY)
            {
                // Doing the x-axis check
                if (x + width > baseTexture.width)
                {
                    x = baseTexture.width - width;
                    if (x < 0)
                    {
                        width += x;
                        x = 0;
                    }
                }
                prevW = x + width;
                prevX = x;

                // Doing the y-axis check
                if (y + height > baseTexture.height)
                {
                    y = baseTexture.height - height;
                    if (y < 0)
                    {
                        height += y;
                        y = 0;
                    }
                }
                prevH = y + height;
                prevY = y;


                // Start Croping the texture
                if (width > 0 && height > 0)
                {
                    // GetPixels needs the base texture to be readable. Apply uploads the changed
                    // pixels.
                    newTexture.Resize(width, height);
                    newTexture.SetPixels(baseTexture.GetPixels(x, y, width, height));
                    newTexture.Apply();
                }

                // Keeps the inset's position and sizes it one screen pixel per cropped texel.
                guiTexture.pixelInset = new Rect(guiTexture.pixelInset.x, guiTexture.pixelInset.y, width, height);
            }
        }
    }

    public int GetMaxWidth()
    {
        return baseTexture.width;
    }

    public int GetMaxHeight()
    {
        return baseTexture.height;
    }

    public void SetWidth(int w)
    {
        width = w;
    }

    public void SetHeight(int h)
    {
        height = h;
    }
}
