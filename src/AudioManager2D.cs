using System.Collections.Generic;
using UnityEngine;

/** Singleton MonoBehaviour that manages audio playback for all sounds. 

On creation, the audio manager calculates the max volume each source can reach, then gives them a priority score. Only sources with a volume above some minimum threshold are actually allowed to play. Currently, there are [4] audio sources, allowing up to [4] concurrent actually played sounds. 
*/
class AudioManager2D : MonoBehaviour
{
	/**  Tunable constants
*/
	public int m_maxNumSources = 4;

	/** List of manually configured sounds that can be played. 
*/
	public ClipCategory[] m_clipCatalogue;
	public Mix[] m_mixes; //named options of per-category volumes, designed for artist tunability

	/** Lookup for quickly finding a given clip
*/
	Dictionary<string, Clip> m_idToClip;

	/** Actualy sources of audio playback. 
*/
	AudioSource[] m_sources;
	string m_currentMixID = string.Empty; // kind of the non-existent mix
	Dictionary<string, float> m_currentMix = new Dictionary<string, float>(16); //complete category-volume set, needed for lerping volumes

	/** Master volume is ignored as far as any calculations go... it's just applied to all currently playing AudioSources
*/
	float m_masterVolume = 1.0f;

	List<ProxyAudioSource> m_freeProxySources = new List<ProxyAudioSource>(128);
	List<ProxyAudioSource> m_usedProxySources = new List<ProxyAudioSource>(128);
	List<ProxyAudioSource> m_playingProxySources = new List<ProxyAudioSource>(8); //usually, m_maxNumSources

	int m_nextProxyID = 0;

	/** Singleton instance. 
*/
	static AudioManager2D g_instance = null;

	/// <summary>
	/// Null before Awake and after OnDestroy; callers that can run during teardown check for that.
	/// </summary>
	public static AudioManager2D Instance()
	{
		return g_instance;
	}

	/** Initialise everything.
*/
	void Awake()
	{
		g_instance = this;

		if(PlayerPrefs.HasKey("AudioFXMasterVolume") == true)
		{
			m_masterVolume = PlayerPrefs.GetFloat("AudioFXMasterVolume");
		}

		// The number of real AudioSources is fixed here. Every proxy shares these few.
		m_sources = new AudioSource[m_maxNumSources];
		for(int i = 0; i < m_sources.Length; i++)
		{
			m_sources[i] = gameObject.AddComponent<AudioSource>();
		}

		//Create a large number of proxies to handle all the individual cases when sounds need to be 
		//played concurrently, using the fewer AudioSources to manage them through the proxy list.
		while(m_freeProxySources.Count < m_freeProxySources.Capacity)
		{
			// Fills the pool up to the list capacity of 128. When it is empty, CreateSourceProxy
			// takes an existing proxy instead.
			m_freeProxySources.Add(new ProxyAudioSource());
		} //while


		//Create a lookup table for all the clips.
		int numClips = 0;
		foreach(ClipCategory clipCategory in m_clipCatalogue)
		{
			numClips += clipCategory.m_clips.Length;
		} //foreach

		m_idToClip = new Dictionary<string, Clip>(numClips);
		foreach(ClipCategory clipCategory in m_clipCatalogue)
		{
			foreach(Clip clip in clipCategory.m_clips)
			{
				//Make sure the per-category data is assigned to the clip for convenience.
				clip.m_mixCategory = clipCategory.m_category;
				clip.m_XZDistanceFalloff = clipCategory.m_XZDistanceFalloff;
				clip.m_zoomDistanceFalloff = clipCategory.m_zoomDistanceFalloff;

				// Dictionary.Add throws on a repeated key, so each clip ID must be unique across
				// all categories.
				Assert.Test(!m_idToClip.ContainsKey(clip.m_ID), "Clip ID added twice " + clip.m_ID);
				m_idToClip.Add(clip.m_ID, clip);
			}
		} //foreach

		//Initialise m_currentMix to ensure all categories can be found, and that they all start at full volume.
		foreach(Mix mix in m_mixes)
		{
			foreach(Mix.CategoryVolume cv in mix.m_volumes)
			{
				// Any category named in any mix starts at full volume.
				m_currentMix[cv.m_category] = 1.0f;
			} //foreach
		} //foreach

		//Ensure the default (empty) category is always present.
		m_currentMix[string.Empty] = 1.0f;


		//Prevent sounds of a category being otherwise unreachable (loud), due to a bad mixer influence.
		foreach(ClipCategory category in m_clipCatalogue)
		{
			if(m_currentMix.ContainsKey(category.m_category) == false)
			{
				//Log instead of assert, to prevent a stoppage in the event that this is accidentally checked in.
				Debug.LogWarning("NO VOLUME EVER SET FOR MIX CATEGORY " + category.m_category);
				// A catalogue category that no mix mentions still gets an entry, so lookups in
				// LateUpdate find it.
				m_currentMix[category.m_category] = 1.0f;
			}
		} //foreach

	} //Awake()



	void OnDestroy()
	{
		g_instance = null;
	}


	/**  Set and store the master volume.
*/
	public void SetMasterVolume(float volume)
	{
		m_masterVolume = volume;
		// Saved so the next Awake reads it back. The value is not clamped.
		PlayerPrefs.SetFloat("AudioFXMasterVolume",m_masterVolume);
	}

	
	public float GetMasterVolume()
	{
		return m_masterVolume;
	}


	/** Select a free audio source, or gets the hell out of dodge. 
*/
	AudioSource FindFreeSource()
	{
		//The fast case, when an AudioSource is already free.
		for(int i = 0; i < m_sources.Length; i++)
		{
			// Any AudioSource that is not playing counts as free, including ones the manager
			// stopped.
			if(m_sources[i].isPlaying == false)
				return m_sources[i];
		}

		//Then the slower casse, when sources are playing, but we need to temporarily stop lower volume sources to free up global resources.
		for(int i = 0; i < m_playingProxySources.Count; i++)
		{
			ProxyAudioSource proxy = m_playingProxySources[i];
			// Only proxies that have gone silent are evicted. They stay in m_usedProxySources and
			// can resume later.
			if(proxy.m_source.volume < float.Epsilon)
			{
				AudioSource source = proxy.m_source;
				PauseProxySource(proxy);
				ValidateLists();
				return source;
			}
		} //for i

		//No free sources
		return null;

	} //FindFreeSource()


	/** Halt a proxy and put it back in the queue to be easily restarted when there are enough spare sources.
*/
	void PauseProxySource(ProxyAudioSource proxy)
	{
		//Step 1: Actually stop playback
		if(proxy.m_source != null)
		{
			proxy.m_source.Stop();
		} //if

		//Step 2: Disassociate the source from this proxy
		proxy.m_source = null;

		//Step 3: Remove it from the list of playing proxies
		m_playingProxySources.Remove(proxy);
		ValidateLists();
	} //PauseProxySource


	/** Either get a proxy from the free pool, or find the proxy with the lowest score and commandeer it if this proxy has a higher score. 
*/
	ProxyAudioSource CreateSourceProxy(float priority)
	{
		ValidateLists();

		if(m_freeProxySources.Count > 0)
		{
			// Taken from the front of the pool. A fresh ID means IDs still held by earlier owners
			// no longer match.
			ProxyAudioSource proxy = m_freeProxySources[0];
			m_freeProxySources.RemoveAt(0);
			proxy.m_id = m_nextProxyID;
			++m_nextProxyID;
			m_usedProxySources.Add(proxy);
			ValidateLists();
			return proxy;
		}
		else
		{
			Debug.LogWarning("Out of Audio Source Proxies");
			//When we run out of proxies, we have to steal one from the proxy with the lowest score.
			ProxyAudioSource lowestScore = m_usedProxySources[0];
			float lowestScoreVal = lowestScore.GetPriority();

			for(int i = 1; i < m_usedProxySources.Count; i++)
			{
				float usedPriority = m_usedProxySources[i].GetPriority();
				if(usedPriority < lowestScoreVal)
				{
					lowestScore = m_usedProxySources[i];
					lowestScoreVal = usedPriority;
				}
			} //for i

			// The candidate is reused only for a strictly higher priority. Its new ID makes the
			// previous owner's ID match nothing.
			if(lowestScoreVal < priority)
			{
				PauseProxySource(lowestScore);
				lowestScore.m_id = m_nextProxyID;
				++m_nextProxyID;
				return lowestScore;
			}
		} //if
		return null;

	} //CreateSourceProxy


	/** Test using the very loose association between the audio manager and all clips referenced by all other scripts. 
	Just use either this as an assert or use the valid clip id method to write a custom response!
	*/
	public bool IsClipValid(string clipID)
	{
		return m_idToClip.ContainsKey(clipID);
	}

	/** Returns the current volume of a mix category, or zero if it is unknown.
	*/
	public float GetMixVolume(string mixID)
	{
		float volume;
		if(m_currentMix.TryGetValue(mixID,out volume))
		{
			return volume;
		}

		return 0.0f;
	} //GetMixVolume();


	/** Create a proxy and attempt to play something. Someone else is worrying about total survey, so if you're going to hit the limit on simultaneous play back, you need to have a big score with this sound before you get anything back (well, presuming all the proxys are available). 
*/
	public int CreateSource(string clipID, Transform target = null, bool looped = false)
	{
		Clip clip;
		if(m_idToClip.TryGetValue(clipID, out clip))
		{
			ProxyAudioSource proxy = CreateSourceProxy(clip.m_priority);
			if(proxy != null)
			{
				GameObject owner;
				if(target != null)
				{
					owner = target.gameObject;
				}
				else
				{
					// With no target the manager owns the sound, so it is never culled for an
					// inactive owner and keeps a 3D volume of 1.
					owner = gameObject;
				}
				proxy.Play(clip, owner, target, looped);
				return proxy.m_id;
			}
			return -1;
		}

		Debug.LogError("Failed to find audio clip with ID=" + clipID);
		return -1;

	} //CreateSource


	/** Frees the proxy with the given id. Note that this is pretty safe and no checks are needed as to whether a given id is really used or currently playing, since it is designed to be called often. This is so that it can be called in the OnDestroy() method of whatever component wants to play audio without too much paranoia as to whether it still owns the Proxy ID. 
  
*/
	public void RemoveSource(int proxyID)
	{
		for(int i = 0; i < m_usedProxySources.Count; i++)
		{
			ProxyAudioSource proxySource = m_usedProxySources[i];
			if(proxySource.m_id == proxyID)
			{
				// A proxy that holds an AudioSource is also in the playing list and must leave it.
				if(proxySource.m_source != null)
					m_playingProxySources.Remove(proxySource);

				proxySource.Stop();
				// IDs that are unknown or stale match nothing and are ignored.
				m_usedProxySources.RemoveAt(i);
				m_freeProxySources.Add(proxySource);
				ValidateLists();
				break;
			}
		}
	} //RemoveSource


	/** Takes a proxy ID and checks whether it's currently playing or not (its current "real" status, not the time requested)
*/
	public bool IsSourcePlaying(int proxyID)
	{
		for(int i = 0; i < m_usedProxySources.Count; i++)
		{
			ProxyAudioSource proxySource = m_usedProxySources[i];
			if(proxySource.m_id == proxyID)
				return proxySource.IsProxyPlaying();
		}
		return false;
	} //IsSourcePlaying()


	void LateUpdate()
	{
		ValidateLists();
		//Remove unused proxy sources
		for(int i = m_playingProxySources.Count - 1; i >= 0; --i)
		{
			// Walks backwards so RemoveAt doesn't skip entries.
			ProxyAudioSource proxy = m_playingProxySources[i];
			// A finished source, a destroyed owner or an inactive owner releases the proxy
			// entirely, looped clips included.
			if(proxy.m_source.isPlaying == false || proxy.m_owner == null || proxy.m_owner.activeInHierarchy == false)
			{
				proxy.Stop();
				m_playingProxySources.RemoveAt(i);
				m_usedProxySources.Remove(proxy);
				m_freeProxySources.Add(proxy);
			}
		} //for i-


		ValidateLists();
		for(int i = m_usedProxySources.Count - 1; i >= 0; --i)
		{
			ProxyAudioSource proxy = m_usedProxySources[i];
			// Proxies without a source are dropped once their clip would have ended; looped ones
			// wait indefinitely.
			if(proxy.m_source == null && proxy.IsProxyPlaying() == false)
			{
				proxy.Stop();
				m_usedProxySources.RemoveAt(i);
				m_freeProxySources.Add(proxy);
			}
		} //for i

		ValidateLists();

		//update volumes
		Vector3 cameraForward = Vector3.forward;
		Vector3 cameraPosition = Vector3.zero;
		// Without an AudioCamera, distances are measured from the origin looking along +Z.
		if(AudioCamera.Instance() != null)
		{
			Transform cameraTransform = AudioCamera.Instance().transform;
			cameraForward = cameraTransform.forward;
			cameraPosition = cameraTransform.position;

		}

		foreach(ProxyAudioSource proxy in m_usedProxySources)
		{
			Assert.Test(m_currentMix.ContainsKey(proxy.m_clip.m_mixCategory),"Couldn't find mix category " + proxy.m_clip.m_mixCategory);


			// Awake added every catalogue category, so this lookup does not throw for catalogued
			// clips.
			float volume = m_currentMix[proxy.m_clip.m_mixCategory];
			proxy.UpdateVolume(volume, cameraPosition, cameraForward);
			// Example: priority 2 and volume 0.375 (0.75 clip volume × 0.5 from 3D distance) give
			// a score of 0.75.
			proxy.m_playScore = proxy.GetPriority() * proxy.GetVolume();
		} //foreach


		//Sort by highest scoring proxies
		m_usedProxySources.Sort((a,b) => 
			{
				// Sorted highest score first. List.Sort is unstable, so equal scores may swap
				// places between frames.
				if(a.m_playScore > b.m_playScore)
					return -1;
				if(b.m_playScore > a.m_playScore)
					return 1;
				return 0;
			});

		//if there are any free sources in the list, use those first.
		int maxTries = Mathf.Min(m_maxNumSources,m_usedProxySources.Count);
		// Only the top m_maxNumSources proxies may get a source in a frame.
		for(int i = 0; i < maxTries; ++i)
		{
			ProxyAudioSource proxy = m_usedProxySources[i];
			// The list is sorted, so every proxy after the first one below 0.1 is also below it.
			// Those keep their proxy but stay silent.
			if(proxy.m_playScore < 0.1f)
				break;

			if(proxy.m_source == null)
			{
				// A copy of this clip started under 0.5 s ago blocks a duplicate. The limit then
				// grows by one so the next proxy can still take the slot.
				if(IsSimilarClipPlaying(proxy.m_clip) == false)
				{
					AudioSource freeSource;
					freeSource = FindFreeSource();
					if(freeSource != null)
					{
						proxy.Resume(freeSource);
						m_playingProxySources.Add(proxy);
					}
				}
				else
				{
					++maxTries;
					maxTries = Mathf.Min(maxTries,m_usedProxySources.Count);
				}
			}
		} //for i

		//update volumes
		foreach(ProxyAudioSource proxy in m_playingProxySources)
		{
			// Master volume is applied only here, every frame, on top of the computed volume.
			proxy.m_source.volume = proxy.GetVolume() * m_masterVolume;
		}

		ValidateLists();
	} //LateUpdate


	bool IsSimilarClipPlaying(Clip clip)
	{
		foreach(ProxyAudioSource proxy in m_playingProxySources)
		{
			if(proxy.m_clip == clip)
			{
				if(proxy.m_source.time < 0.5f)
				{
					return true;
				}
			}
		}
		return false;
	}

	void ValidateLists()
	{
	}


	/**  Fade out all clip with a given ID.
*/
	public void FadeOutClip(string clipID, float time)
	{
		for(int i = 0; i < m_usedProxySources.Count; i++)
		{
			if(m_usedProxySources[i].IsPlayingClip(clipID) == true)
			{
				StartCoroutine(FadeOutSource(m_usedProxySources[i], time));
			} //if
		} //for i
	} //FadeOutClip

	
	/** Helper method to set up the co-routine for reducing volume.
*/
	System.Collections.IEnumerator FadeOutSource(ProxyAudioSource proxy, float time)
	{
		int proxyID = proxy.m_id;
		// Example: time 2 gives a delta of 0.5, so fade drops from 1 to 0 over 2 s. Times below
		// 0.1 s are raised to 0.1 s, so zero never divides.
		float delta = 1.0f / Mathf.Max(time, 0.1f);

		while(proxy.m_fade > 0.0f)
		{
			// A changed ID means the proxy was freed and reused, so this fade ends without
			// touching the new sound.
			if(proxy.m_id != proxyID)
			{
				yield break;
			}

			proxy.m_fade -= delta * Time.deltaTime;
			yield return 0;
		}

		proxy.Stop();
		m_playingProxySources.Remove(proxy);
		m_usedProxySources.Remove(proxy);
		// LateUpdate may already have returned this proxy to the pool; the check keeps it from
		// being listed twice.
		if(!m_freeProxySources.Contains(proxy))
			m_freeProxySources.Add(proxy);
		ValidateLists();
	} //FadeOutSource


	/** External entry point to transition between volume mixes.
*/
	public void SetMix(string mixID)
	{
		// Each call starts a new coroutine. Older ones see m_currentMixID change and exit.
		StartCoroutine(UpdateMix(mixID));
	}
	public void CheckMixExists(string mixID, GameObject go)
	{
		Assert.Test(FindMix(mixID) != null,"Couldn't find mix " + mixID,go);
	}

	Mix FindMix(string mixID)
	{
		foreach(Mix mix in m_mixes)
		{
			if(mix.m_ID == mixID)
				return mix;
		}

		Debug.LogError("Couldn't find mix " + mixID);
		return null;
	}
   

	bool CategoryVolumeListContains(ref List<Mix.CategoryVolume> targetVolumes, string categoryID)
	{
		foreach(Mix.CategoryVolume volume in targetVolumes)
		{
			if(volume.m_category == categoryID)
				return true;
		} //foreach
		return false;
	} //CategoryVolumeListContains


	
	System.Collections.IEnumerator UpdateMix(string mixID)
	{
		Mix targetMix = FindMix(mixID);
		if(targetMix == null)
		{
			yield break;
		}

		// Set before the first yield, so an earlier UpdateMix stops on its next frame.
		m_currentMixID = mixID;

		//Create a list of categories to be updated, while also ensuring that the default (empty ID) compoentn
		//is in the mix, and that any missing categories are also in the list.
		List<Mix.CategoryVolume> targetVolumes = new List<Mix.CategoryVolume>(targetMix.m_volumes);
		Mix.CategoryVolume defaultVolume = new Mix.CategoryVolume();
		defaultVolume.m_category = string.Empty;
		defaultVolume.m_volume = 1.0f;
		// The default (empty) category always heads back to full volume.
		targetVolumes.Add(defaultVolume);

		foreach(KeyValuePair<string,float> pair in m_currentMix)
		{
			if(CategoryVolumeListContains(ref targetVolumes,pair.Key) == false)
			{
				Mix.CategoryVolume volume = new Mix.CategoryVolume();
				volume.m_category = pair.Key;
				volume.m_volume = 0.0f; //missing categories are killed to prevent them from being a problem.
				targetVolumes.Add(volume);
			}
		}
		
		while(targetVolumes.Count > 0)
		{
			if(mixID != m_currentMixID)
			{
				yield break;
			}

			//Go through in reverse order to allow for clean removal of the items as 
			//we reach their target 
			for(int i = targetVolumes.Count - 1; i >= 0; --i)
			{
				Mix.CategoryVolume target = targetVolumes[i];
				// Every mix category was added in Awake, so this lookup finds it.
				float volume = m_currentMix[target.m_category];
				// At most 0.5 per second, so a change from 0 to 1 takes 2 s. At 60 fps each step
				// is about 0.0083.
				volume = Mathf.MoveTowards(volume, target.m_volume, Time.deltaTime * 0.5f);
				m_currentMix[target.m_category] = volume;
				if(Mathf.Approximately(volume, target.m_volume))
				{
					targetVolumes.RemoveAt(i);
				}
			} //for i- 

			yield return 0;
		} //while
	} //UpdateMix


	/** Data used to define an audio clip to be used in game, in the "catalogue" of all available clips.
*/
	[System.Serializable]
		public class Clip
	{
		public string m_ID = string.Empty;
		public AudioClip m_clip;
		public float m_volume = 0.75f;
		public float m_pitch = 1.0f;
		public float m_priority = 1.0f;

		//The following are copied from the ClipCategory that this clip is a part of, to make them more convenient to access on a 
		//per clip basis (specifically this is for a check that happens when the clip is being considered for playback).
		[HideInInspector]
		public string m_mixCategory = string.Empty;
		[HideInInspector]
		public float m_zoomDistanceFalloff = 500.0f;
		[HideInInspector]
		public float m_XZDistanceFalloff = 75.0f;
	}

	/** Used to categorise game play audio clips into bulk-mixable sets. This should be set at a game mode level, and NOT a faction level (which would mean that with multiple factions, missions where factions are at war (but still considered allied) would play back all sounds, rather than just those selected for that mission).
*/
	[System.Serializable]
		public class ClipCategory
	{
		public string m_category = string.Empty;
		public Clip[] m_clips;

		//These parameters are for 3D sounds, to artistically control the falloff of them as the target gets further away from the camera 
		//in mechanically important ways (XZDistance from the camera position), and as the camera zooms in. Looking directly into the falloff
		//for volume will make more sense later. These are copied into each clip from this ClipCategory, just for convenience.
		public float m_zoomDistanceFalloff = 500.0f;
		public float m_XZDistanceFalloff = 75.0f;
	} //ClipCategory


	/** Id for a mix of volumes, where the categories are the ones defined above as labels on groups of Clip. 
*/
	[System.Serializable]
		public class Mix
	{
		public string m_ID = string.Empty;

		[System.Serializable]
			public class CategoryVolume
		{
			public string m_category = string.Empty;
			public float m_volume = 1.0f;
		}

		public CategoryVolume[] m_volumes;
	}


	/** Data related to playback of a specific clip.
*/
	[System.Serializable]
		public class ProxyAudioSource
	{
		public AudioSource m_source;
		public GameObject m_owner;

		public Transform m_3DTarget;
		public Clip m_clip;
		public int m_id = -1;

		public float m_fade = 1.0f;
		public float m_mixVolume = 1.0f;
		public bool m_looping = false;
		public float m_startTime = 0.0f;
		public float m_playScore = 0.0f;
		public float m_volume3D = 0.0f;

		public bool IsProxyPlaying()
		{
			// Looped proxies always count as playing; one-shots count until the clip length has
			// elapsed since Play.
			return m_looping || (Time.time - m_startTime) < m_clip.m_clip.length;
		}

		public bool IsPlayingClip(string clipID)
		{
			return (m_clip.m_ID == clipID);
		}

		public float GetPriority()
		{
			// A stopped proxy has no clip and counts as zero priority.
			return m_clip == null ? 0.0f : m_clip.m_priority;
		}

		public float GetVolume()
		{
			// Example: clip volume 0.75 with the other factors at 1 gives 0.75.
			return m_clip.m_volume * m_volume3D * m_fade * m_mixVolume;
		}

		public void Resume(AudioSource source)
		{
			m_source = source;
			m_source.volume = GetVolume();
			m_source.loop = m_looping;
			m_source.pitch = m_clip.m_pitch;
			m_source.clip = m_clip.m_clip;
			if(m_looping)
			{
				// Looped clips resume at the phase they would have reached. Example: 10 s elapsed
				// on a 4 s clip gives 2.5 loops, fraction 0.5, so 2 s.
				float startTime = (Time.time - m_startTime) / m_clip.m_clip.length;
				startTime -= (int) startTime;
				startTime *= m_clip.m_clip.length;
				m_source.time = startTime;
			}
			else
			{
				float startTime = Time.time - m_startTime;
				// One-shots resume where they would be had they never been paused.
				m_source.time = startTime;
			}
			m_source.Play();
		}

		public void Play(Clip clip, GameObject owner, Transform target, bool looped)
		{
			Assert.Test(clip != null, "Clip null");
			Assert.Test(clip.m_clip != null, "Clip.m_clip null");
			m_owner = owner;
			m_3DTarget = target;
			m_clip = clip;
			m_volume3D = 1.0f; //On the assumption that if we're playing, we must be within range.
			m_fade = 1.0f;
			m_mixVolume = 1.0f;
			m_looping = looped;
			m_startTime = Time.time;
		} //Play

		public void Stop()
		{
			if(m_source != null)
			{
				m_source.Stop();
			}
			// A score of -1 sinks a stopped proxy below every live one and below the 0.1 cut-off.
			m_playScore = -1.0f;
			m_source = null;
			m_clip = null;
			m_3DTarget = null;
		}


		public void UpdateVolume(float mixVolume, Vector3 camPos, Vector3 camForward)
		{
			m_mixVolume = mixVolume;
			// With no 3D target, the 3D volume stays at the 1 set by Play.
			if(m_3DTarget != null)
			{
				Vector3 relativePosition = m_3DTarget.position - camPos;
				float zoomDistance = Vector3.Dot(relativePosition, camForward);
				// The distance from the camera's forward axis, measured from the target's
				// projection onto that axis.
				float xzDistance = (relativePosition - camForward * zoomDistance).magnitude;

				// Full volume up to a depth of 200, silent at the zoom falloff (500 by default).
				// Example: a depth of 350 gives 0.5.
				m_volume3D = Mathf.InverseLerp(m_clip.m_zoomDistanceFalloff, 200.0f, zoomDistance);
				// Multiplied by 1 on the axis, falling to 0 at the XZ falloff (75 by default).
				// Example: 30 off-axis gives 0.6.
				m_volume3D *= Mathf.InverseLerp(m_clip.m_XZDistanceFalloff, 0.0f, xzDistance);
			}
		} //UpdateVolume
	} //ProxyAudioSource
}
