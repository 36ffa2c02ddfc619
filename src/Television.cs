/*
 * Toggles a TV on each Use call, stopping its AudioSource if on and playing it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class Television : MonoBehaviour
{
    private AudioSource tvSound;
    /// <summary>
    /// Starts true, so the first Use stops the sound.
    /// </summary>
    public bool isOn = true;

    void Awake()
    {
        tvSound = GetComponent<AudioSource>();
    }

    public void Use()
    {
        if (isOn)
        {
            tvSound.Stop();
        }
        else
        {
            tvSound.Play();
        }

        isOn = !isOn;
    }
}
