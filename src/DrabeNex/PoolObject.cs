using UnityEngine;

namespace DrabeNex
{
    /// <summary>
    /// Same fields as the global PoolObject, kept apart by the DrabeNex namespace.
    /// </summary>
    public class PoolObject : MonoBehaviour {

	    // Which pool does this instance belong? empty for non-pooled ones
	    public string poolName;
	    // the instance is being pooled or not?
	    public bool isPooled = false;

    }

}
