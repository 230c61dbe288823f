/*
 * Tints one pattern thumbnail: every sprite in the primary array takes the primary colour, and
 * every sprite in the secondary array takes the secondary colour.
 */
using UnityEngine;

public class KitPatternThumbnailView : MonoBehaviour
{
    [SerializeField]
    UISprite[] m_primaryColorSprites;
    [SerializeField]
    UISprite[] m_secondaryColorSprites;

    public void SetColors(Color primaryColor, Color secondaryColor)
    {
        foreach (UISprite sprite in m_primaryColorSprites)
        {
            sprite.color = primaryColor;
        }

        foreach (UISprite sprite in m_secondaryColorSprites)
        {
            sprite.color = secondaryColor;
        }
    }
}
