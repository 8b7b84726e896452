using System;
using UnityEngine;

namespace Zenlevel.HOG.Shop
{
    // HelperClass for a auth code response.
    [Serializable]
    public class AuthCode
    {
        /// <summary>
        /// Auth code value taken from the response.
        /// </summary>
        public string code;
    }
}
