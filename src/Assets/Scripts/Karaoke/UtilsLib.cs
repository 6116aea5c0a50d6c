/*
 * Holds shared UI helpers: SwapSprite shows a button's on or off sprite, or hides the image,
 * according to a state string, and ChangeAlphaPicture returns a colour with only its alpha
 * replaced.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Karaoke
{
    class UtilsLib
    {
        [Serializable]
        public struct ButtonSwapSprite
        {
            public Image ButtonImage;
            public Sprite OnSprite;
            public Sprite OffSprite;
        }

        /// <summary>
        /// The struct is passed by value, but ButtonImage is a reference, so changes to the image
        /// persist. pActivate must match ON, OFF or NONE; any other string clears the sprite and
        /// leaves the colour unchanged.
        /// </summary>
        public static void SwapSprite(ButtonSwapSprite pButtonSwap, string pActivate)
        {
            Sprite tempSprite;

            switch(pActivate)
            {
                case ON:
                    tempSprite = pButtonSwap.OnSprite;
                    pButtonSwap.ButtonImage.color = ChangeAlphaPicture(pButtonSwap.ButtonImage.color, 255f);

                    break;
                case OFF:
                    tempSprite = pButtonSwap.OffSprite;
                    pButtonSwap.ButtonImage.color = ChangeAlphaPicture(pButtonSwap.ButtonImage.color, 255f);
                    break;
                case NONE:
                    tempSprite = null;
                    // NONE clears the sprite and sets alpha to zero so the image is not drawn.
                    pButtonSwap.ButtonImage.color = ChangeAlphaPicture(pButtonSwap.ButtonImage.color, 0f);
                    break;
                default:
                    tempSprite = null;
                    break;
            }

            pButtonSwap.ButtonImage.sprite = tempSprite;
            
        }

        public static Color ChangeAlphaPicture(Color pColor, float pNewAlpha)
        {
            return new Color(pColor.r, pColor.g, pColor.b, pNewAlpha);
        }


        public const string ON = "on";
        public const string OFF = "off";
        public const string NONE = "none";

        public static int frequencyScene = 44100;
        public static int frequencyMicrophone = 48000;

    }

}
