/*
 * Makes the Image on this object pulse: every half second a flag flips and a coroutine fades alpha
 * either from 1 down to 0 or from 0 up to 1 over about half a second, paced by frame time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Blinker : MonoBehaviour
{
    bool blinkFlag;

    void Start()
    {
        InvokeRepeating("BlinkSprites", 0, 0.5f);
    }

    void BlinkSprites()
    {
        blinkFlag = !blinkFlag;
        StartCoroutine(FadeImage(blinkFlag));
    }

    /// <summary>
    /// Alpha is i * 2, so the half-second loop spans 0 to 1; the last frame can stop just short of
    /// the end value, such as 0.98.
    /// </summary>
    IEnumerator FadeImage(bool fadeAway)
    {
        // fade from opaque to transparent
        if (fadeAway)
        {
            // loop over half a second backwards
            for (float i = .5f; i >= 0; i -= Time.deltaTime)
            {
                // set color with i * 2 as alpha
                this.gameObject.GetComponent<Image>().color = new Color(255, 255, 255, i * 2);
                yield return null;
            }
        }
        // fade from transparent to opaque
        else
        {
            // loop over half a second
            for (float i = 0; i <= .5f; i += Time.deltaTime)
            {
                // set color with i * 2 as alpha
                this.gameObject.GetComponent<Image>().color = new Color(255, 255, 255, i * 2);
                yield return null;
            }
        }
    }

}
