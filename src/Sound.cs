/*
 * Coroutine that plays a clip at the main camera, waits the clip's length, then calls the
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sound
{
    public IEnumerator PlaySound(AudioClip sound, System.Action callback)
    {
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position);
        yield return new WaitForSeconds(sound.length);
        callback();
    }
}
