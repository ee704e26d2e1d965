using UnityEngine;
using System;

public class ClipController : MonoBehaviour {

	public AudioClip[] clips;
	int ind = 0;	
	
	void Start () 
	{
		audio.clip = clips [ind];	
	}	

	void FixedUpdate()
	{
		// Switches one fixed step before the clip ends so the next starts without a gap.
		if(audio.time + Time.fixedDeltaTime >= audio.clip.length)
		{				
			// After the last clip the index steps back one, so the final two clips alternate from
			// then on; it never steps back to the cleared first slot, so a last clip that follows
			// it (or a single clip) repeats.
			if(ind == (clips.Length - 1))
			{
				if(ind > 1)
				{
					ind--;
				}
			}
			else
			{
				if(ind == 0)
				{
					// The first clip is never played again, so its slot is cleared and a
					// collection is forced.
					clips[ind] = null;
					GC.Collect();					
				}
				ind++;
			}
			audio.clip = clips[ind];
			audio.Play();
		}		
	}
}
