/*
 * Holds inspector-set references for a weapon's item name, shot sound, audio source and flash
 * particles, with no behaviour of its own.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UltimateSurvival;

public class WeaponAvatar : MonoBehaviour {	
	public string itemName;
	public SoundPlayer shootSound;	
	public AudioSource m_AudioSource;
	public ParticleSystem shootFlashFx;

	/// <summary>
	/// Three muzzleflash holders and side sprites, gated by useMuzzleflash.
	/// </summary>
	[Header("Muzzleflash Holders")]
	public bool useMuzzleflash;
	public GameObject sideMuzzle;
	public GameObject topMuzzle;
	public GameObject frontMuzzle;

	public Sprite[] muzzleflashSideSprites;
}
