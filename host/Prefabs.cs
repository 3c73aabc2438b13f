// The prefabs the game loads with Resources.Load: row objects, the row, float texts, hit particles, lasers, the tutorial arrow.
using System;
using Assets.Scripts.Board.RowObjects;
using Assets.Scripts.GameModels;
using TMPro;
using UnityEngine;

public static class Prefabs
{
	/// <summary>The aim line's dot (DotGenerator._dotPrefab).</summary>
	public static GameObject Dot;

	static readonly (ObjectType type, Type behaviour)[] RowObjects =
	{
		(ObjectType.Brick, typeof(Brick)), (ObjectType.HalfBrick, typeof(HalfBrick)), (ObjectType.DiamondBrick, typeof(DiamondBrick)),
		(ObjectType.PlusBonus, typeof(PlusBonus)), (ObjectType.Coin, typeof(Coin)), (ObjectType.Bomb, typeof(Bomb)), (ObjectType.Skull, typeof(Skull)),
		(ObjectType.BounceBonus, typeof(BounceBonus)), (ObjectType.HorizontalBonus, typeof(HorizontalBonus)), (ObjectType.VerticalBonus, typeof(VerticalBonus)),
	};

	public static void Register()
	{
		// Register runs once per process: "Row" is the first prefab made, so finding it means
		// every prefab below already exists and Dot still holds its earlier value.
		if (Resources.Load<GameObject>("Row") != null)
			return;
		Make("Row", go => go.AddComponent<Row>());
		foreach (var (type, behaviour) in RowObjects)
			Make("RowObjects/" + type, go => RowObject(go, type, behaviour));
		Make("CoinPlus1", go => Plus1<CoinPlus1>(go, Color.yellow));
		Make("BallPlus1", go => Plus1<BallPlus1>(go, Color.white));
		foreach (var name in new[] { "hitBaseParticle", "hitParticleNone", "hitParticleBall" })
			Make(name, go =>
			{
				go.AddComponent<ParticleSystem>();
				var particle = go.AddComponent<HitParticle>();
				particle.time = 1f;
				particle.audioSource = go.AddComponent<AudioSource>();
			});
		Make("Ability_Laser_Horisontal", go => Laser(go, new Vector3(9f, 0.2f, 1f)));
		Make("TutorialArrow", go => { Art(go, "TutorialArrow"); go.AddComponent<Arrow>(); });
		// Dot is never registered with Resources; DotGenerator receives it only through this
		// field, so Register must run before any player's aim line is wired.
		Dot = EngineLoop.NewPrefab("Dot");
		Art(Dot, "Dot");
	}

	static void Make(string path, Action<GameObject> fill)
	{
		// The prefab takes the last path segment as its name: "RowObjects/Brick" gives "Brick"; a
		// path without '/' gives index -1 + 1 = 0, the whole string.
		var go = EngineLoop.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
		fill(go);
		// Registered only after fill, so a Resources.Load finds the finished prefab.
		Resources.Register(path, go);
	}

	public static SpriteRenderer Art(GameObject go, string sprite)
	{
		var renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = Resources.Load<Sprite>("Sprites/" + sprite);
		return renderer;
	}

	// Collider on the row object's own GameObject; a kinematic body so bound triggers see it move.
	static void RowObject(GameObject go, ObjectType type, Type behaviour)
	{
		var renderer = Art(go, type.ToString());
		// A Brick gets a full box; a HalfBrick gets a triangle on its bottom-left, bottom-right
		// and top-left corners; other bricks get a diamond through the edge midpoints; everything
		// else gets a circle of radius 0.35.
		if (type == ObjectType.Brick)
			go.AddComponent<BoxCollider2D>();
		else if (type.IsBrick())
			go.AddComponent<PolygonCollider2D>().points = type == ObjectType.HalfBrick
				? new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(-0.5f, 0.5f) }
				: new[] { new Vector2(0f, 0.5f), new Vector2(0.5f, 0f), new Vector2(0f, -0.5f), new Vector2(-0.5f, 0f) };
		else
			go.AddComponent<CircleCollider2D>().radius = 0.35f;
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		if (type == ObjectType.Bomb || type == ObjectType.HorizontalBonus || type == ObjectType.VerticalBonus)
			Laser(go, type == ObjectType.Bomb ? new Vector3(3.2f, 3.2f, 1f) : type == ObjectType.HorizontalBonus ? new Vector3(10f, 0.2f, 1f) : new Vector3(0.2f, 18f, 1f));
		var rowObject = (RowObject)go.AddComponent(behaviour);
		// Only bricks get the tag, the border and alert sprites and the life text.
		if (!(rowObject is Brick brick))
			return;
		go.tag = "Brick";
		brick.spriteRenderer = renderer;
		brick.borderSprite = Art(Wire.Add<Transform>(go, "Border").gameObject, "BrickBorder");
		brick.alertSprite = Art(Wire.Add<Transform>(go, "Alert").gameObject, "BrickAlert");
		// Border and alert start hidden.
		brick.borderSprite.gameObject.SetActive(false);
		brick.alertSprite.gameObject.SetActive(false);
		brick.lifeText = Wire.Add<TextMeshPro>(go, "LifeText");
	}

	static void Laser(GameObject go, Vector3 scale)
	{
		var laser = Wire.Add<Transform>(go, "Laser").gameObject;
		Art(laser, "Laser");
		laser.transform.localScale = scale;
		go.AddComponent<LaserEffect>().laser = laser;
	}

	static void Plus1<T>(GameObject go, Color color) where T : Assets.Scripts.Effects.Plus1Base
	{
		var text = go.AddComponent<TextMesh>();
		text.text = "+1";
		text.color = color;
		go.AddComponent<T>().destroyTime = 1f;
	}
}
