/*
 * Lays out a random cluster of background sprites from a caller-supplied System.Random, so the
 * same seed and lists give the same layout. Generate shuffles both lists, shows a random number of
 * big sprites spaced around a circle, scatters a random number of small sprites with the first
 * ones placed around the matching big sprites, and hides the rest. One running sorting order puts
 * every shown small sprite above every shown big one.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BGCluster : MonoBehaviour
{
    public List<SpriteRenderer> bigElements;
    public List<SpriteRenderer> smallElements;

    public Vector2 rangeSmallElementX;
    public Vector2 rangeSmallElementY;

    public Vector2 rangeBigElementX;
    public Vector2 clampBigElementY;

    public Vector2 minMaxBigElementCount;
    public Vector2 minMaxSmallElementCount;

    public bool DoGeneration = false;

    /// <summary>
    /// Positions chosen for big sprites in the current Generate call, indexed like bigElements
    /// after shuffling; the array grows to fit the list but never shrinks.
    /// </summary>
    private Vector2[] bigElementPos;

	public void Generate(System.Random rnd){
        if (bigElementPos == null || bigElementPos.Length < bigElements.Count)
        {
            bigElementPos = new Vector2[bigElements.Count];
        }
        // Random.Next excludes its upper bound, so a range of (2, 5) gives 2, 3 or 4; the loops
        // below then show indexes 0 through that value inclusive, one more than the number drawn,
        // limited by the list length.
        int bigElementCount = rnd.Next((int)minMaxBigElementCount.x, (int)minMaxBigElementCount.y);
        int smallElementCount = rnd.Next((int)minMaxSmallElementCount.x, (int)minMaxSmallElementCount.y);
        this.ShuffleList(rnd, this.smallElements);
        this.ShuffleList(rnd, this.bigElements);
        // Integer division: 7 big sprites give 51-degree steps, and an empty list throws here.
        float angleSegment = 360 / this.bigElements.Count;
        float startAngle = (float)GetRandomNumber(rnd, 0, 360);
        int sortingOffset = 0;
        for (int i = 0; i < this.bigElements.Count; i++){
            if (i <= bigElementCount){
               
                // Index 0 stays at the origin; index i lies at startAngle plus i steps from the
                // right axis, at a random distance taken from rangeBigElementX.
                this.bigElementPos[i] = i > 0 ? Rotate(Vector2.right, startAngle + angleSegment * i) * GetRandomNumber(rnd, rangeBigElementX) : Vector2.zero;
                this.bigElementPos[i].y = Mathf.Clamp(this.bigElementPos[i].y, this.clampBigElementY.x, this.clampBigElementY.y);
                this.bigElements[i].gameObject.SetActive(true);
                this.bigElements[i].transform.localPosition = this.bigElementPos[i];
                this.bigElements[i].sortingOrder = sortingOffset;
                sortingOffset++;
            }
            else{
                this.bigElements[i].gameObject.SetActive(false);
            }
   
        }
        for (int i = 0; i < this.smallElements.Count; i++){
            if (i <= smallElementCount){
                Vector2 pos = new Vector2(GetRandomNumber(rnd, this.rangeSmallElementX), GetRandomNumber(rnd, this.rangeSmallElementY));
                if (i < bigElementCount){
                    pos += this.bigElementPos[i];
                }

                // Small sprites may spread over twice the vertical clamp range of the big ones.
                pos.y = Mathf.Clamp(pos.y, this.clampBigElementY.x * 2, this.clampBigElementY.y * 2);

                this.smallElements[i].gameObject.SetActive(true);
                this.smallElements[i].transform.localPosition = pos;
                this.smallElements[i].sortingOrder = sortingOffset;
                sortingOffset++;
            }
            else{
                this.smallElements[i].gameObject.SetActive(false);
            }
   
        }
	}

    /// <summary>
    /// Fisher–Yates shuffle from the end, driven by the supplied generator so the order follows its
    /// seed.
    /// </summary>
    private void ShuffleList(System.Random rnd, List<SpriteRenderer> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            int k = rnd.Next(n);
            SpriteRenderer temp = list[n-1];
            list[n-1] = list[k];
            list[k] = temp;
            n--;
        }
    }

    public float GetRandomNumber(System.Random rnd, Vector2 minMaxVector)
    {
        return (float)GetRandomNumber(rnd, minMaxVector.x, minMaxVector.y);  
    }

    public double GetRandomNumber(System.Random random, double minimum, double maximum)
    {
        return random.NextDouble() * (maximum - minimum) + minimum;
    }

    /// <summary>
    /// Standard counterclockwise 2D rotation; Rotate((1,0), 90) gives about (0,1).
    /// </summary>
    public Vector2 Rotate(Vector2 v, float degrees) {
        float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
     
        float tx = v.x; 
        float ty = v.y; 
        v.x = (cos * tx) - (sin * ty); 
        v.y = (sin * tx) + (cos * ty);
        return v;
    }
}
