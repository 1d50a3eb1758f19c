/*
 * Copies the ChangeVolume slider's value into the saved Volume pref and this object's AudioSource.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicScript : MonoBehaviour
{
    public void SetVolume()
    {
        float volume = GameObject.Find("ChangeVolume").GetComponent<Slider>().value;
        PlayerPrefs.SetFloat("Volume", volume);
        GetComponent<AudioSource>().volume = volume;
    }
}
