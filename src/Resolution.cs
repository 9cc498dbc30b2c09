/*
 * Converts a world-space rectangle, given by two corners, into a pixel rectangle on the real
 * screen. Camera screen coordinates are scaled from the render viewport's size to the screen
 * viewport's size, and y is flipped to a top-left origin.
 */
using UnityEngine;

public class Resolution : RENROREX.Singleton<Resolution>
{
    public Rect ScreenViewport { get; set; }
    public Rect RenderViewport { get; set; }

    public Rect WorldBoundToActualScreenRect( Vector2 tl, Vector2 br, Camera camera )
    {
        return WorldBoundToActualScreenRect( new Vector3( tl.x, tl.y, 0 ), new Vector3( br.x, br.y, 0 ), camera );
    }
    
    public Rect WorldBoundToActualScreenRect( Vector3 rtl, Vector3 rbr, Camera camera )
    {
        Vector3 tl = camera.WorldToScreenPoint( rtl );
        Vector3 br = camera.WorldToScreenPoint( rbr );
        
        Vector3 size = br - tl;
        
        tl.x /= RenderViewport.width;
        tl.y /= RenderViewport.height;
        
        size.x /= RenderViewport.width;
        size.y /= RenderViewport.height;
        
        // Casts truncate toward zero. Example: with a render height of 480 and a screen height of
        // 960, a corner at y 100 with height 50 maps to 200 and 100.
        int x = (int) ( tl.x * ScreenViewport.width );
        int y = (int) ( tl.y * ScreenViewport.height );
        int w = (int) (size.x * ScreenViewport.width );
        int h = (int) (size.y * ScreenViewport.height );
        // Continuing the example, the top becomes 960 - (200 + 100) = 660.
        return new Rect(x, ScreenViewport.height - ( y + h ), w, h);
    }
}
