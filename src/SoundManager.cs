/*
 * Persistent audio singleton that holds named AudioSources. One volume applies to all effect
 * sources; music has its own. The MusicVolume and SoundVolume fields are set by callers, because
 * the setters only change the sources.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource music, explosion, eat, eatBomb, starPickUp, gemPickUp, hurt, happy, squeeze, push, excrement, star1, star2, star3, crackingSound;
    public float MusicVolume, SoundVolume;

    private void Awake()
    {
        Singleton();
    }

    /// <summary>
    /// Keeps the first instance and destroys later ones. DontDestroyOnLoad still runs for the copy
    /// being destroyed.
    /// </summary>
    void Singleton()
	{
        if (instance == null)
		{
            instance = this;
		}
        else
		{
            if (instance != this)
			{
                Destroy(this.gameObject);
			}
		}
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Every listed source must be assigned, or this throws part way and leaves some volumes
    /// changed.
    /// </summary>
    public void SetSFXVolume(float value)
    {
        explosion.volume = value;
        eat.volume = value;
        eatBomb.volume = value;
        starPickUp.volume = value;
        gemPickUp.volume = value;
        hurt.volume = value;
        happy.volume = value;
        squeeze.volume = value;
        push.volume = value;
        excrement.volume = value;
        star1.volume = value;
        star2.volume = value;
        star3.volume = value;
        crackingSound.volume = value;
    }
    public void SetMusicVolume(float value)
    {
        music.volume = value;
    }

    public void PlayMusic()
	{
        // Starts the music after 0.4 seconds.
        music.PlayDelayed(0.4f);
    }

    public void PlaySound(AudioSource sound)
    {
        sound.Play();
    }
}
