/*
 * Works out fixed screen positions for HUD elements as fractions of the viewport and loads the HUD
 * textures, all once in the constructor. Other code reads these as public fields, and they do not
 * follow later viewport changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Blockhead
{
    public class HUDManager
    {

        public Vector2 WaveCounterPosition;
        public Vector2 HealthPosition;
        public Vector2 AmmoPosition;
        public Vector2 DebugPosition;

        public Vector2 HUDPosition;//Position of HUD origin
        public Vector2 WavestatsPosition;
        public Vector2 ZombieamountPosition;
        public Texture2D HUDImage; //Gun/knife
        public Vector2 HUDOrigin;

        public Vector2 CrosshairPosition;
        public Texture2D CrosshairImage;
        public Vector2 CrosshairOrigin;

        public Vector2 PickupTextPosition;

        public Texture2D BlackFadeTexture;
        public Texture2D HurtFadeTexture;

        public HUDManager(Viewport viewPort, ContentManager content)
        {
            // Integer division truncates before the conversion to float; a 1280x720 viewport gives
            // (640, 360).
            CrosshairPosition = new Vector2(viewPort.Width / 2, viewPort.Height / 2);//middle of viewport

            WaveCounterPosition = new Vector2(viewPort.Width / 3, viewPort.Height/3);

            // Multiplying before dividing limits truncation; at 1280x720 this gives (6400/6,
            // 4320/7) = (1066, 617).
            HealthPosition = new Vector2(viewPort.Width * 5/6,viewPort.Height * 6 /7 ); // ok
            AmmoPosition = new Vector2(viewPort.Width * 4/5,viewPort.Height * 9/10 );
            DebugPosition = new Vector2(viewPort.Width / 4, viewPort.Height /4);

            // The HUD image is centred on the same point as the crosshair.
            HUDPosition = CrosshairPosition;
            HUDImage = content.Load<Texture2D>("Textures\\HUD");
            // Origins at texture centres let these images be drawn centred on their positions.
            HUDOrigin = new Vector2(HUDImage.Width / 2, HUDImage.Height / 2);

            CrosshairImage = content.Load<Texture2D>("Textures\\Crosshair");
            
            CrosshairOrigin = new Vector2(CrosshairImage.Width / 2, CrosshairImage.Height / 2);

            WavestatsPosition = new Vector2(viewPort.Width * 3 / 10, viewPort.Height*9 / 10); // ok
            ZombieamountPosition = new Vector2(viewPort.Width / 2, viewPort.Height*9 / 10); // ok

            // Sits below the crosshair by a fifteenth of the height; at 720 pixels high that is
            // 48, giving y = 408.
            PickupTextPosition = new Vector2(CrosshairPosition.X, CrosshairPosition.Y + (viewPort.Height / 15));

            BlackFadeTexture = content.Load<Texture2D>("Textures\\BlackFade");
            HurtFadeTexture = content.Load<Texture2D>("Textures\\hurtFade");
        }
    }
}
