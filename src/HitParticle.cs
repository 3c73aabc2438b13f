/*
 * Moves a hit effect under the shared effects container when it starts and destroys it after time
 * seconds.
 */
using UnityEngine;

public class HitParticle : MonoBehaviour
{
    public float time;
    public AudioSource audioSource;

    void Awake()
    {

    }

    void Start()
    {
        transform.SetParent(GraphicEffectsContainer.instance.transform);
        GameObject.Destroy(gameObject, time);
    }
}
