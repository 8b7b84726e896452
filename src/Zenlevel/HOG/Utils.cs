/*
 * Collects static helpers and extension methods: vector, color and collection shortcuts, UI rect
 * and viewport math, a frame-based tween coroutine, random picking and shuffling, rules that build
 * sprite names, localization ids and localization file names from items and game modes, and text,
 * time and URL formatting. Only the weighted pick uses the class-wide System.Random; the other
 * random helpers use UnityEngine.Random or a generator passed in. Several helpers reach shared
 * singletons such as ModelManager, AsyncSpriteProvider and ConfigManager.
 */
using UnityEngine;
using System.Collections;
using Zenlevel.HOG;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.GameMode;
using DG.Tweening;

namespace Zenlevel.HOG
{
public static class Utils
{
	public const char UP_ARROW_CHAR = '▲';
	public const char DOWN_ARROW_CHAR = '▼';

    public static bool IsPlaying()
    {
        return Application.isPlaying;
    }

    /// <summary>
    /// Scales on the GPU by blitting the source into a temporary render texture of the target size,
    /// then reads those pixels back into a new Texture2D; the caller owns the returned texture.
    /// </summary>
    public static Texture2D GetResizedTexture(Texture2D src, int newWidth, int newHeight)
    {
        var rt = RenderTexture.GetTemporary(newWidth, newHeight);

        //NOTE: Not sure why this is necesary for resizing
        Graphics.Blit(src, rt);

        var dst = new Texture2D(newWidth, newHeight);

        // ReadPixels copies from whichever render texture is active, so rt must be made active
        // first, and the active slot is cleared before rt is released.
        RenderTexture.active = rt;

        dst.ReadPixels(new Rect(0.0f, 0.0f, newWidth, newHeight), 0, 0);
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
        dst.Apply();

        return dst;
    }
    public static Vector3 WithX(this Vector3 v, float newX) {
        return new Vector3(newX, v.y, v.z);
    }
    public static Vector3 WithY(this Vector3 v, float newY) {
        return new Vector3(v.x, newY, v.z);
    }
    public static Vector3 WithZ(this Vector3 v, float newZ) {
        return new Vector3(v.x, v.y, newZ);
    }
    public static Vector2 WithY(this Vector2 v, float newY) {
        return new Vector2(v.x, newY);
    }
    /// <summary>
    /// Z part of the 2D cross product, a.x*b.y - a.y*b.x: positive when b turns counterclockwise
    /// from a, so (1,0) then (0,1) gives 1 and the reverse order gives -1.
    /// </summary>
    public static float PerpDot(Vector2 a, Vector2 b) {
        return (-a.y * b.x) + (a.x * b.y);
    }
    public static Color WithAlpha(this Color c, float newAlpha) {
        return new Color(c.r, c.g, c.b, newAlpha);
    }
    public static HashSet<T> ToHashSet<T>(this IEnumerable<T> xs) {
        return new HashSet<T>(xs);
    }
    public static U[] MapToArray<T, U>(this IList<T> xs, Func<T, U> f) {
        var r = new U[xs.Count];
        for (var i = 0; i < xs.Count; i++) {
            r[i] = f(xs[i]);
        }
        return r;
    }
    /// <summary>
    /// Keeps matching items in their original order; the array starts at full length and is trimmed
    /// to the number kept.
    /// </summary>
    public static T[] FilterToArray<T>(this IList<T> xs, Predicate<T> p) {
        var r = new T[xs.Count];
        var i2 = 0;
        for (var i = 0; i < xs.Count; i++) {
            if (p(xs[i])) {
                r[i2++] = xs[i];
            }    
        }
        Array.Resize(ref r, i2); // don't need 0 padding, shrink to size
        return r;
    }
    /// <summary>
    /// A null or empty list yields null rather than throwing.
    /// </summary>
    public static T FirstOrNull<T>(this IList<T> xs) where T: class {
        if (xs == null || xs.Count() == 0) {
            return null;
        }
        return xs[0];
    }
    public static T LastOrNull<T>(this IList<T> xs) where T: class {
        if (xs == null || xs.Count() == 0) {
            return null;
        }
        return xs[xs.Count - 1];
    }
    /// <summary>
    /// Walks from the object up to the root, then reverses, so Root, Panel, Button gives
    /// Root|Panel|Button.
    /// </summary>
    public static string GetHierarchyPath(this GameObject gameObj) {
        var t = gameObj.transform;
        var ts = new List<Transform>(5);
        ts.Add(t);
        while (t.parent != null) {
            t = t.parent;;
            ts.Add(t);
        }
        ts.Reverse();
        return string.Join("|", ts.MapToArray(x => x.name));
    }
    /// <summary>
    /// Returns the first object of type T found, or null when none exists; further matches are
    /// neither checked nor reported.
    /// </summary>
    public static T FindMonobehaviourUniqueOrNone<T>() where T: MonoBehaviour {
        var gos = UnityEngine.Object.FindObjectsOfType<T>();
        return (gos.Length > 0) ? gos[0] : null;
    }
    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so every index is reachable; an empty
    /// list gives default(T).
    /// </summary>
    public static T PickRandom<T>(this IList<T> source) {
        return source.Count > 0 ? source[UnityEngine.Random.Range(0, source.Count)] : default(T);
    }

    public static Vector3 ToVector3(this Vector2 v) {
        return new Vector3(v.x, v.y, 0);
    }
    /// <summary>
    /// Clamps the absolute value and keeps the sign: -5 with maxVal 3 gives -3, while 2 stays 2.
    /// </summary>
    public static float ClampMagnitude(this float x, float maxVal) {
        return Mathf.Sign(x) * Mathf.Min(Mathf.Abs(x), maxVal);
    }
    /// <summary>
    /// Relies on Unity's Vector3 equality operator, which already allows a small tolerance.
    /// </summary>
    public static bool ApproximatelyEqualTo(this Vector3 v, Vector3 w) {
        return v == w;
    }
    public static void GetWorldCornersBLTLTRBR(this RectTransform rt, Vector3[] fourCornersArray) {
        rt.GetWorldCorners(fourCornersArray);

//        0-Bottom left
//        1-Top left
//        2-Top right
//        3-Bottom right
    }
    /// <summary>
    /// Collapses both anchors onto one normalized point of the parent and zeroes the offset, so the
    /// pivot lands on that point; (0.5, 0.5) centres the element in its parent.
    /// </summary>
    public static void SetPosViewport(this RectTransform rt, Vector2 posVp) {
        rt.anchorMin = posVp;
        rt.anchorMax = posVp;
        rt.anchoredPosition = Vector3.zero;
    }
    /// <summary>
    /// Takes the midpoint of the bottom-left and top-right world corners, projects it to screen
    /// pixels and divides by the camera's pixel size; a centre at pixel (540, 960) on a 1080 by
    /// 1920 camera gives (0.5, 0.5).
    /// </summary>
    public static Vector2 GetCenterInViewportCoords(this RectTransform rt, Camera cam) {
        var corners = new Vector3[4];
        rt.GetWorldCornersBLTLTRBR(corners);
        var centerWs = cam.WorldToScreenPoint((corners[2] + corners[0]) / 2);

        return new Vector2(centerWs.x / cam.pixelWidth, centerWs.y / cam.pixelHeight);
    }

    /// <summary>
    /// Calls action with 0 at once, then once per frame with a ratio advanced by scaled deltaTime
    /// over durationSecs and clamped, so the last call gets exactly 1; a 0.5 second tween at 60
    /// frames per second takes about 30 steps, and a zero timeScale holds the ratio still.
    /// </summary>
    public static IEnumerator Tween(float durationSecs, Action<float> action)
    {
        float ratio = 0.0f;

        action(ratio);

        yield return null;
        while (ratio < 1)
        {
            ratio = Mathf.Clamp01(ratio + Time.deltaTime / durationSecs);
            action(ratio);
            yield return null;
        }
    }

    /// <summary>
    /// Screen.dpi reports 0 when the density is unknown, so a fixed 326 is returned instead.
    /// </summary>
    public static float GetDPISafe()
    {
        return Screen.dpi > 0 ? Screen.dpi : 326f;
    }

    /// <summary>
    /// Randomize media/action sequences using a seedable random generator here
    /// and have your coin tosses be based on that also.
    /// </summary>
    private static System.Random SystemRandom = new System.Random();

    /// <summary>
    /// Mutates the list by shuffling.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list) {
        // Forward Fisher–Yates: position i swaps with a random index from i to the end, using
        // UnityEngine.Random rather than the SystemRandom field.
        for (var i = 0; i < list.Count; i++) {
            var temp = list[i];
            var randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Generates a random list, of 0 through len-1.
    /// </summary>
    /// <param name="len">Length.</param>
    public static int[] GetRandomArrayIndices(int len) {
        // Swaps each position with any index in the whole range; since only swaps happen the
        // result is always a permutation of 0 to len-1, and len 0 gives an empty array.
        var arr = Enumerable.Range(0, len).ToArray();
        for (var i = 0; i < len; i++) {
            var x = arr[i];
            var randomIndex = UnityEngine.Random.Range(0, len);
            arr[i] = arr[randomIndex];
            arr[randomIndex] = x;
        }
        return arr;
    }

    /// <summary>
    /// Chooses a random item from source, given a list of probabilities
    /// </summary>
    public static T PickRandom<T>(this IList<T> source, IList<float> probabilitites) {
        var n = source.Count;
        var r = (float)SystemRandom.NextDouble();

        var arr = GetRandomArrayIndices(n);
        var total = 0f;
        for (var i = 0; i < n; i++) {
            total += probabilitites[i];
        }
        // Weights summing to 1 or more are scaled into r's range and act as relative weights; a
        // smaller total leaves r in [0, 1), so the missing share picks nothing.
        r *= Mathf.Max(1f, total);
        var pickedIndex = -1;
        var cumulative = 0f;
        // Weights are visited in the shuffled order above; zero and negative weights are skipped
        // and can never be picked.
        for (var i = 0; i < n; i++) {
            var ix = arr[i];
            var tp = probabilitites[ix];
            if (tp <= 0f) {
                continue;
            }
            cumulative += tp;
            pickedIndex = ix;
            if (r < cumulative) {
                break;
            }
        }
        // If r never fell below the running sum, default(T) is returned: weights 0.2 and 0.3 with
        // r = 0.7 end at 0.5, so nothing is chosen. An empty source always gives default(T), and
        // probabilitites needs at least as many entries as source.
        return r < cumulative ? source[pickedIndex] : default(T);
    }


    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so the children still count until then.
    /// </summary>
    public static void ClearListContent(this Transform rect)
    {
        foreach (Transform child in rect)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Clears by default, then instantiates one prefab per list entry under rect with
    /// worldPositionStays false, keeping the prefab's local layout, and passes each instance with
    /// its entry to setupCallback; a null list only clears.
    /// </summary>
    public static void PopulateList<T, V>(this Transform rect, IList<V> list, T prefab, Action<T, V> setupCallback = null, bool clearList = true) where T : MonoBehaviour
    {
        if (clearList)
        {
            rect.ClearListContent();
        }

        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                T entry = UnityEngine.Object.Instantiate(prefab);
                entry.gameObject.transform.SetParent(rect, false);
                if (setupCallback != null)
                {
                    setupCallback(entry, list[i]);
                }
            }
        }
    }
    /// <summary>
    /// A non-empty custom name wins; otherwise the result is category_type_itemname with type and
    /// item name lowercased and an optional _variation kept as given, so category icon, a type
    /// whose text is Tool and item Lamp give icon_tool_lamp.
    /// </summary>
    public static string GetSpriteName(this Item item, string category = "icon", string variation = null)
    {
        var customSpriteOwner = item as ICustomSpriteOwner;
        if (customSpriteOwner != null && !string.IsNullOrEmpty(customSpriteOwner.CustomSpriteName))
        {
            return customSpriteOwner.CustomSpriteName;
        }

        if (item == null)
        {
            return null;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append(category);
        sb.Append("_");
        sb.Append(item.Type.ToString().ToLower());
        sb.Append("_");
        sb.Append(item.ItemName.ToLower());
        if (!string.IsNullOrEmpty(variation))
        {
            sb.Append("_");
            sb.Append(variation);
        }
        return sb.ToString();
    }

    public static string GetSpriteName(this HOGGameModeType type)
    {
        return string.Format("icon_game_mode_{0}", type).ToLower();
    }

    /// <summary>
    /// A null category falls back to icon; the name and target image are handed to the shared
    /// AsyncSpriteProvider, which does the loading.
    /// </summary>
    public static void LoadSpriteIntoImage(this Item item, Image image, string category = null, string variation = null)
    {
        ASingleton<AsyncSpriteProvider>.Instance.GetSpriteForImage(item.GetSpriteName(category ?? "icon", variation), image);
    }

    /// <summary>
    /// The lookup's success flag is ignored; the caller gets whatever the out parameter holds.
    /// </summary>
    public static Item GetItem(this int id)
    {
        Item it = null;
        ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(id, out it);
        return it;
    }

    /// <summary>
    /// Builds item.type.itemname with type and name lowercased, then adds each appended part after
    /// a dot unchanged.
    /// </summary>
    public static string GetLocaId(this Item item, params string[] append) {
        var sb = new StringBuilder();
        sb.Append("item.");
        sb.Append(item.Type.ToString().ToLower());
        sb.Append(".");
        sb.Append(item.ItemName.ToLower());
        foreach (var str in append) {
            sb.Append(".");
            sb.Append(str);
        }
        return sb.ToString();
    }

    public static string GetLocaId(this HOGGameModeType gameModeType) {
        return string.Format("gamemode.variation.title.{0}", gameModeType).ToLower();
    }

    /// <summary>
    /// Joins lang, the lowercased fileName, each appended part and the current language code with
    /// underscores, so menu with part a and code en gives lang_menu_a_en.
    /// </summary>
    public static string GetLocaFilename(this string fileName, params string[] append) {
        var sb = new StringBuilder();
        sb.Append("lang_");
        sb.Append(fileName.ToLower());
        foreach (var str in append) {
            sb.Append("_");
            sb.Append(str);
        }
        sb.Append("_");
        sb.Append(Zenlevel.Loca.Localization.LanguageCode);
        return sb.ToString();
    }

    /// <summary>
    /// For locafile. type ItemName _ langcode
    /// </summary>
    /// <param name="item"></param>
    /// <param name="append"></param>
    /// <returns></returns>
    public static string GetLocaFilename(this Item item, params string[] append)
    {
        var sb = new StringBuilder();
        sb.Append("lang_");
        sb.Append(item.Type.ToString().ToLower());
        sb.Append("_");
        sb.Append(item.ItemName.ToLower());

        foreach (var str in append)
        {
            sb.Append("_");
            sb.Append(str);
        }

        sb.Append("_");
        sb.Append(Zenlevel.Loca.Localization.LanguageCode);

        return sb.ToString();
    }

    /// <summary>
    /// e must be an enum value. Every declared member whose bits are all set in e is kept, so with
    /// A=1, B=2, C=4 and AB=3, the value A|C yields A and C but not AB, and a zero-valued member
    /// always matches; listed excludeTypes are then dropped.
    /// </summary>
    public static List<T> GetActiveBitsFromFlag<T>(this T e, T[] excludeTypes = null) where T: System.IConvertible
    {
        var result = new List<T>();
        var values = System.Enum.GetValues(e.GetType());
        int flags = Convert.ToInt32(e);
        foreach (object val in values)
        {
            if (((int)val & flags) == (int)val)
            {
                if (excludeTypes == null || !excludeTypes.Contains((T)val))
                {
                    result.Add((T)val);
                }
            }
        }
        return result;
    }

    public static long ClampLong(long value, long min, long max)
    {
        if (value < min)
        {
            value = min;
        }
        else if (value > max)
        {
            value = max;
        }
        return value;
    }

    /// <summary>
    /// Drops everything from a '&lt;' through the next '&gt;', and a stray '&gt;' is dropped too;
    /// an unclosed '&lt;' drops the rest, so a&lt;b&gt;c&lt;/b&gt; gives ac. The output never
    /// exceeds the input length, so one buffer of that size suffices; a null string throws.
    /// </summary>
    public static string StripHTMLTags(this string source)
    {
        char[] array = new char[source.Length];
        int arrayIndex = 0;
        bool inside = false;
        
        for (int i = 0; i < source.Length; i++)
        {
            char let = source[i];
            if (let == '<')
            {
                inside = true;
                continue;
            }
            if (let == '>')
            {
                inside = false;
                continue;
            }
            if (!inside)
            {
                array[arrayIndex] = let;
                arrayIndex++;
            }
        }
        return new string(array, 0, arrayIndex);
    }

    /// <summary>
    /// Treats the value as milliseconds since the Unix epoch; ToLocalTime takes the unspecified
    /// DateTime as UTC, and the text uses the current culture's default format.
    /// </summary>
    public static string GetTimeVerboseDate<T>(this T ms) where T : IConvertible {
        var dateTime = new System.DateTime(1970, 1, 1);
        dateTime = dateTime.AddMilliseconds(ms.ToDouble(null));
        dateTime = dateTime.ToLocalTime();
        return dateTime.ToString();
    }

    public static string EscapeURL(this string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }

    public static float GetRandomNumber(this System.Random rnd, Vector2 minMaxVector) {
        return (float)rnd.GetRandomNumber(minMaxVector.x, minMaxVector.y);
    }

    /// <summary>
    /// Uniform over [minimum, maximum), since NextDouble never returns 1; the Vector2 overload
    /// reads x as minimum and y as maximum.
    /// </summary>
    public static double GetRandomNumber(this System.Random random, double minimum, double maximum) {
        return random.NextDouble() * (maximum - minimum) + minimum;
    }

    public static Tweener Ping(this RectTransform rect)
    {
        // Shakes the scale with duration and strength from the flying element config, vibrato 10,
        // randomness 90 and fade-out, then tweens back to unit scale in 0.01 seconds so the
        // element ends at normal size; the shake tweener is returned.
        return rect.DOShakeScale(ASingleton<ConfigManager>.Instance.UIConfig.FlyingElementConfig.PingDuration, ASingleton<ConfigManager>.Instance.UIConfig.FlyingElementConfig.PingFactor, 10, 90f, true).OnComplete(() => { rect.DOScale(Vector3.one, 0.01f); });
    }

	/// <summary>
	/// Calculates the center of the given world space corners of a UI element. The z value is subtracted from the z coordinate of the top right corner.
	/// </summary>
	/// <param name="worldCornerArray"></param>
	/// <param name="z"></param>
    public static Vector3 GetUIElementWorldspaceCenter(this Vector3[] worldCornerArray, float z)
    {
        // Uses corners 0 and 2 as GetWorldCorners fills them: corners (0,0,5) and (4,2,5) with z
        // of 1 give (2,1,4).
        return worldCornerArray[2] - new Vector3((worldCornerArray[2].x - worldCornerArray[0].x) / 2, (worldCornerArray[2].y - worldCornerArray[0].y) / 2, z);
    }
}
}
