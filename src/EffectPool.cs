using ZenleRix;
using UnityEngine;

public class EffectPool : Singleton<EffectPool>
{
	[HideInInspector]
	public GameObject CoinPlus1;

	[HideInInspector]
	public GameObject BallPlus1;

	[HideInInspector]
	public GameObject hitBaseParticle;

	[HideInInspector]
	public GameObject hitParticleNone;

	[HideInInspector]
	public GameObject hitParticleBall;

	[HideInInspector]
	public GameObject Row;

	[HideInInspector]
	public GameObject Ability_Laser_Horisontal;

	private void Start()
	{
		// Prefabs are loaded by name from a Resources folder. A missing name yields null, and the
		// Instantiate calls below then throw.
		CoinPlus1 = (GameObject)Resources.Load("CoinPlus1");
		BallPlus1 = (GameObject)Resources.Load("BallPlus1");
		hitBaseParticle = (GameObject)Resources.Load("hitBaseParticle");
		hitParticleNone = (GameObject)Resources.Load("hitParticleNone");
		hitParticleBall = (GameObject)Resources.Load("hitParticleBall");
		Row = (GameObject)Resources.Load("Row");
		Ability_Laser_Horisontal = (GameObject)Resources.Load("Ability_Laser_Horisontal");
		// One copy of each hit particle is spawned up front to warm it up. These copies are not
		// destroyed here.
		Object.Instantiate(hitBaseParticle);
		Object.Instantiate(hitParticleNone);
		Object.Instantiate(hitParticleBall);
		// These throwaway overlap and cast queries at the origin warm up Physics2D, and their hit
		// counts are discarded.
		Collider2D[] overlapResults = new Collider2D[50];
		RaycastHit2D[] castResults = new RaycastHit2D[100];
		// The query mask skips only the Ball and GameOverBound layers.
		LayerMask queryMask = ~LayerMask.GetMask("Ball", "GameOverBound");
		int overlapCount = Physics2D.OverlapCircleNonAlloc(Vector2.zero, 10f, overlapResults, queryMask);
		int castCount = Physics2D.CircleCastNonAlloc(Vector2.zero, 10f, Vector2.one, castResults, 50f, queryMask);
	}
}
