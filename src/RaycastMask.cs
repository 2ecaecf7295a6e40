/*
 * Lets raycasts hit this Image only where its sprite pixel has alpha above zero, so clicks on
 * transparent areas pass through. The screen point is turned into a rect-local position, moved to
 * a bottom-left origin, and mapped to a texel inside the sprite's texture rect. That texel's alpha
 * decides the hit. Start must run before the first check because it caches the Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
[RequireComponent( typeof( RectTransform ) )]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    Image _image;
    Sprite _sprite;

    // Use this for initialization
    void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid( Vector2 sp, Camera eventCamera )
    {
        _sprite = _image.sprite;
        RectTransform t = transform as RectTransform;
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle( transform as RectTransform, sp, eventCamera, out lp );
        // Shifts from pivot-relative to bottom-left-relative coordinates. For example, with pivot
        // (0.5, 0.5) on a 200x100 rect, lp (-100, -50) becomes (0, 0).
        Vector2 locationInRect = new Vector2( lp.x + t.pivot.x * t.rect.width, lp.y + t.pivot.y * t.rect.height );
        Rect spriteRect = _sprite.textureRect;
        Rect spriteRectInCanvas = t.rect;
        float spriteOffsetX = 0;
        float spriteOffsetY = 0;
        switch( _image.type )
        {
            case Image.Type.Sliced:
            {
                Vector4 border = _sprite.border;
                // Sprite border is (left, bottom, right, top). Points inside the left border map
                // one-to-one onto sprite pixels.
                if( locationInRect.x < border.x )
                {
                    spriteOffsetX = Mathf.FloorToInt( spriteRect.x + locationInRect.x );
                }
                else if( locationInRect.x > spriteRectInCanvas.width - border.z )
                {
                    // In the right border, the distance from the rect's right edge is taken back
                    // from the sprite's right edge.
                    spriteOffsetX = Mathf.FloorToInt( spriteRect.x + spriteRect.width - ( spriteRectInCanvas.width - locationInRect.x ) );
                }
                else
                {
                    // The centre is stretched. With 10-pixel side borders, a 200-wide rect and a
                    // 40-wide sprite, x = 105 gives 10 + 95 / 180 * 20 ≈ 20.6, which is floored
                    // after adding spriteRect.x.
                    spriteOffsetX = Mathf.FloorToInt( spriteRect.x + border.x + ( locationInRect.x - border.x ) / ( spriteRectInCanvas.width - border.x - border.z ) * ( spriteRect.width - border.x - border.z ) );
                }
                if( locationInRect.y < border.y )
                {
                    spriteOffsetY = Mathf.FloorToInt( spriteRect.y + locationInRect.y );
                }
                else if( locationInRect.y > spriteRectInCanvas.height - border.w )
                {
                    spriteOffsetY = Mathf.FloorToInt( spriteRect.y + spriteRect.height - ( spriteRectInCanvas.height - locationInRect.y ) );
                }
                else
                {
                    spriteOffsetY = Mathf.FloorToInt( spriteRect.y + border.y + ( locationInRect.y - border.y ) / ( spriteRectInCanvas.height - border.y - border.w ) * ( spriteRect.height - border.y - border.w ) );
                }
                break;
            }
            default:
            {
                // Simple and other types scale proportionally. For example, x = 100 on a 200-wide
                // rect over a 64-wide sprite gives texel 32 past spriteRect.x.
                spriteOffsetX = Mathf.FloorToInt( spriteRect.x + spriteRect.width * locationInRect.x / spriteRectInCanvas.width );
                spriteOffsetY = Mathf.FloorToInt( spriteRect.y + spriteRect.height * locationInRect.y / spriteRectInCanvas.height );
                break;
            }
        }
        try
        {
            // GetPixel throws a UnityException when the texture is not readable. The handler then
            // removes this component, so later raycasts skip this check.
            Color alpha = _sprite.texture.GetPixel( (int)spriteOffsetX, (int)spriteOffsetY );
            return alpha.a > 0;
        }
        catch( UnityException )
        {
            Debug.LogError( "Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'" );
            Destroy( this );
            return false;
        }
    }
}
