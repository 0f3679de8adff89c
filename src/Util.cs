/*
 * Static helpers for recipe strings, colours, time text, UI fades, shared coroutine waits and
 * simple texture filters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SRDebugger;
using UnityEngine;
using UnityEngine.UI;

public static class Util
{
    public static IEnumerable<string> ParseRecipieString(this string str)
    {
        foreach (string substring in str.CommaSplit())
        {
            if(substring.Contains("*"))
            {
                // A part such as "3*Wood" yields "Wood" three times; a count of 0 or less yields
                // nothing, and a non-numeric count makes int.Parse throw.
                int count = int.Parse(substring.Split('*')[0]);

                for (int i = 0; i < count; i++)
                {
                    // Only the text between the first and second '*' is yielded, so "2*a*b" yields
                    // "a" twice.
                    yield return substring.Split('*')[1];
                }
            }

            else yield return substring;
        }
    }

    /// <summary>
    /// v is not clamped, so v = 2 extrapolates past b.
    /// </summary>
    public static Vector3 Lerp(Vector3 a, Vector3 b, float v)
    {
        return new Vector3(a.x + v * (b.x - a.x), a.y + v * (b.y - a.y), a.z + v * (b.z - a.z));
    }

    public static string ToTimeString(float f)
    {
        // Example: f = 125.7 gives seconds 5 and minutes floor(120.7 / 60) = 2, so "2:5"; neither
        // part is zero-padded.
        int seconds = Mathf.FloorToInt(f % 60);
        int minutes = Mathf.FloorToInt((f - seconds) / 60);

        return minutes + ":" + seconds;
    }

    public static Color ParseColor(string s)
    {
        Color ret = Color.black;
        ColorUtility.TryParseHtmlString(s, out ret);
        return ret;
    }

    public static Color FromHSVA(float h, float s, float v, float a)
    {
        var c = Color.HSVToRGB(h, s, v);
        c.a = a;
        return c;
    }

    /// <summary>
    /// These shared instances let coroutines yield the same wait objects instead of allocating new
    /// ones.
    /// </summary>
    public static WaitForSeconds EveryTwoSeconds = new WaitForSeconds(2f);
    public static WaitForSeconds EverySecond = new WaitForSeconds(1f);
    public static WaitForSeconds HalfSecond = new WaitForSeconds(0.5f);
    public static WaitForSeconds QuarterSecond = new WaitForSeconds(0.25f);
    public static WaitForSeconds EighthSecond = new WaitForSeconds(0.125f);
    public static WaitForSeconds TwentiethSecond = new WaitForSeconds(0.05f);

    public static IEnumerator FadeTo(CanvasGroup group, float alpha, float duration)
    {
        float time = 0;
        float originalAlpha = group.alpha;

        // With duration 0 the loop is skipped and the final line sets the target alpha directly.
        while (time < duration)
        {
            time += Time.deltaTime;
            group.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);
            yield return new WaitForEndOfFrame();
        }

        // The last step can pass 1 in time / duration, so the exact target is set at the end.
        group.alpha = alpha;
    }

    public static void Log(params object[] source)
    {
        var text = string.Empty;

        for (int i = 0; i < source.Length; i++)
        {
            text += "[" + source[i].ToString() + "] ";
        }
    }

    // Fades the in.
    public static IEnumerator FadeIn(GameObject gameObject)
    {
        CanvasGroup mCanvasGroup = gameObject.AddSingleComponent<CanvasGroup>();
        mCanvasGroup.alpha = 0;

        // Alpha rises 0.1 every 0.05 s, so the fade-in takes about ten steps, roughly half a
        // second.
        while (true)
        {
            mCanvasGroup.alpha += 0.1f;

            if (mCanvasGroup.alpha >= 1)
            {
                break;
            }

            yield return TwentiethSecond;
        }
    }

    // Fades the out.
    public static IEnumerator FadeOut(GameObject gameObject)
    {
        CanvasGroup mCanvasGroup = gameObject.AddSingleComponent<CanvasGroup>();
        // Destroying the GameObject also destroys its CanvasGroup, and Unity's null check then
        // reports null, which ends the loop.
        while (mCanvasGroup != null)
        {
            mCanvasGroup.alpha -= 0.1f;
            if (mCanvasGroup.alpha <= 0)
            {
                Object.Destroy(gameObject);
            }

            yield return TwentiethSecond;
        }
    }

    public static Texture2D ToGrey(Texture2D tex, float mul = 1)
    {
        var bwTexture = new Texture2D(tex.width, tex.height);

        var pixels = tex.GetPixels();

        for (var i = 0; i < pixels.Length; i++)
        {
            // The grey level is the mean of r, g and b scaled by mul: (0.3, 0.6, 0.9) gives 0.6,
            // or 0.3 with mul 0.5; alpha is kept, and tex must be readable for GetPixels.
            var px = pixels[i].r + pixels[i].g + pixels[i].b;

            pixels[i] = new Color(px / 3f * mul, px / 3f * mul, px / 3f * mul, pixels[i].a); 
        }

        bwTexture.SetPixels(pixels);
        bwTexture.Apply();

        return bwTexture;
    }

    /// <summary>
    /// Box filter whose box runs blurSize pixels toward +x and +y and is clipped at the image edge,
    /// with about width × height × blurSize² reads.
    /// </summary>
    public static Texture2D Blur(Texture2D image, int blurSize)
    {
        Texture2D blurred = new Texture2D(image.width, image.height);

        // look at every pixel in the blur rectangle
        for (int xx = 0; xx < image.width; xx++)
        {
            for (int yy = 0; yy < image.height; yy++)
            {
                float avgR = 0, avgG = 0, avgB = 0, avgA = 0;
                int blurPixelCount = 0;

                // average the color of the red, green and blue for each pixel in the
                // blur size while making sure you don't go outside the image bounds
                for (int x = xx; (x < xx + blurSize && x < image.width); x++)
                {
                    // Near the right or top edge the box shrinks, so blurPixelCount is the number
                    // of pixels actually read.
                    for (int y = yy; (y < yy + blurSize && y < image.height); y++)
                    {
                        Color pixel = image.GetPixel(x, y);

                        avgR += pixel.r;
                        avgG += pixel.g;
                        avgB += pixel.b;
                        avgA += pixel.a;

                        blurPixelCount++;
                    }
                }

                // With blurSize 0 or less nothing is read, so these become 0/0 and the write loop
                // below also does nothing.
                avgR = avgR / blurPixelCount;
                avgG = avgG / blurPixelCount;
                avgB = avgB / blurPixelCount;
                avgA = avgA / blurPixelCount;

                // now that we know the average for the blur size, set each pixel to that color
                for (int x = xx; x < xx + blurSize && x < image.width; x++)
                    for (int y = yy; y < yy + blurSize && y < image.height; y++)
                        blurred.SetPixel(x, y, new Color(avgR, avgG, avgB, avgA));
            }
        }

        // actually apply all of the changes to the image
        blurred.Apply();

        // Because boxes are written in increasing x and then y, each pixel ends with the average
        // of the box that starts at that pixel.
        return blurred;
    }

}
