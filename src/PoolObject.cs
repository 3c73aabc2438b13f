/*
 * Stores a pool name and a pooled flag, hidden from the Add Component menu.
 */
using UnityEngine;

[AddComponentMenu("")]
[DisallowMultipleComponent]
public class PoolObject : MonoBehaviour
{
	public string poolName;
	public bool isPooled;
}
