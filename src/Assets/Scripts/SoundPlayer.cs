/*
 * Plays a clip once from a new object placed at the given position and under the given parent.
 * That object is destroyed once the clip's length has passed.
 */
using UnityEngine;

public static class SoundPlayer
{
    public static void playOneShot(AudioClip clip, Vector3 position, Transform parent)
    {
        GameObject obj = new GameObject("Sound");
        obj.transform.position = position;
        obj.transform.parent = parent;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        Object.Destroy(obj, clip.length);
    }
}
