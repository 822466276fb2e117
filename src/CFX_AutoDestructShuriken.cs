using UnityEngine;
using System.Collections;

//This script is attached to any Particle System that should be destroyed after it has played

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;

    void OnEnable()
    {
        // Restarted on every enable, so a deactivated object checks again when it is reused.
        StartCoroutine("CheckIfAlive");
    }

	IEnumerator CheckIfAlive()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();		
		while(ps != null)
		{
			// Polls every 0.5 s, so removal can lag up to half a second. IsAlive(true) also waits
			// for child systems.
			yield return new WaitForSeconds(0.5f);
			if(!ps.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
                    this.gameObject.SetActive(false);
				}
				else
					GameObject.Destroy(this.gameObject);
                break;
			}
		}       
	}
}
