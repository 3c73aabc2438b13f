using UnityEngine;

public class GraphicEffectsContainer : MonoBehaviour
{
    public static GraphicEffectsContainer instance;
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
	}

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Destroy is deferred to frame end, so counting up over children while destroying them still
    /// reaches every child.
    /// </summary>
    public void Reset()
    {
        for (int childIdx = 0; childIdx < transform.childCount; ++childIdx)
            Destroy(transform.GetChild(childIdx).gameObject);
    }
}
