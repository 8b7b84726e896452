/*
 * Shows one digit by writing it to the _Digit property of this object's renderer material, which
 * Awake must fetch before SetDigit is called.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    public class DigitalClockDigit : MonoBehaviour
    {
        private Material material;

        public DigitalClockDigit()
        {
            
        }

        void Awake()
        {
            material = GetComponent<Renderer>().material;
        }

        public void SetDigit(int digit)
        {
            material.SetInt("_Digit", digit);
        }
    }
}
