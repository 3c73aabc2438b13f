/*
 * Builds rows of bricks, bonuses and empty slots for a player's board. WeightRandomizer picks keys
 * with probability proportional to their weights, and UniqePairGenerator precomputes index pairs
 * to draw from. RowsGenerator works from static state: a shared Random, which InitRandomWithSeed
 * can reseed so that later draws follow the seed, and a weight list and arena that
 * AssignRandomWeights must set before rows or bricks are generated. GenerateRow rolls each weight
 * entry independently, then caps and pads the hits to one row, shuffles them and assigns their
 * positions. The constructor stores the brick side size and brick scale in static fields.
 */
using System;

using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utilities;
using Assets.Scripts.GameModels;
using System.Linq;

public class WeightRandomizer <T> {
	private class Element {
		public Element (T key, double weight, double sumOfWeights) {
			Key = key;
			Weight = weight;
			// Each element stores the running total of weights; weights 2, 3 and 5 give cumulative
			// weights 2, 5 and 10.
			CumulativeWeight = sumOfWeights + Weight;
		}

		public T Key { get; private set; }
		public double Weight { get; private set; }
		public double CumulativeWeight { get; private set; }
	}

	Element last;
	List<Element> elems = new List<Element> ();
	public System.Random rand= new System.Random();
	public WeightRandomizer (IEnumerable<KeyValuePair<T,double>> weights)
	{
		foreach (var weight in weights) {
			Add (weight.Key, weight.Value);
		}
	}

	public void Add (T key, double weight)
	{
		last = new Element (key, weight, last == null ? 0 : last.CumulativeWeight);
		elems.Add (last);
	}

	public T Next ()
	{
		// n falls in [0, total), and the first element whose cumulative weight exceeds n wins;
		// with totals 2, 5 and 10 and n = 4.3, the second key is returned. An element with zero
		// weight is never picked.
		var n = rand.NextDouble () * last.CumulativeWeight;
		for (int i = 0; i < elems.Count; i++) {
			if (n < elems [i].CumulativeWeight)
				return elems [i].Key;
		}

		Debug.LogError ("That shoud not occur " + n + " / " + last.CumulativeWeight);
		return last.Key;
	}
}

public sealed class UniqePairGenerator 
{
	public static int [] firstSlots;
	public static int[] secondSlots;

	public UniqePairGenerator (int elementCount){
		// This is the number of unordered pairs; 6 elements give 15 pairs.
		int pairCount = (elementCount * elementCount - elementCount) / 2;
		firstSlots = new int [pairCount];
		secondSlots = new int [pairCount];

		int index = 0;
		// Because j starts at i+1, each unordered pair is stored exactly once.
		for (int i = 0; i < PlayerBoard.NumberOfBrickPerRow; i ++) {
			for (int j = i+1; j < PlayerBoard.NumberOfBrickPerRow; j ++) {
				if (i == j)
					continue;
				firstSlots [index] = i;
				secondSlots [index] = j;
				index ++;
			}
		}
	}

	public void GetRandomPair (out int p1, out int p2, System.Random random){
		// Every stored pair has the same chance of being drawn.
		int index = random.Next (firstSlots.Length);
		p1 = firstSlots [index];
		p2 = secondSlots [index];
	}
}
public class RowsGenerator 
{
	RowsManager manager;
	public PlayerController player;
	static UniqePairGenerator pairGenerator = new UniqePairGenerator (PlayerBoard.NumberOfBrickPerRow);

	public const float spaceBetweenEachBrick = 0.02f;
	public static Vector2 calculatedBrickScale;
    public static float sideSize;
    static System.Random random = new System.Random();
	static List<RandomizerWeightExtended> weights;
	static Arena arena;

    public static System.Random Random { get { return random; } set { random = value; } }
    public static int Seed { get;private set; }


	public RowsGenerator(RowsManager manager,PlayerController player){
		// Constructing a generator advances the shared Random by one draw, which shifts every
		// later result.
		random.NextDouble();
		this.manager = manager;
		this.player = player;
		sideSize = brickSideSize();	
		calculatedBrickScale = CalculateBrickScaleBasedOnNumberOfBricksPerRow();
	}

    public static void InitRandomWithSeed(int seed)
    {
        Seed = seed;
        // All later rolls go through this instance, so the same seed and the same calls give the
        // same rows.
        Random = new System.Random(seed);
    }
	public static void AssignRandomWeights (List<RandomizerWeightExtended> _weights, Arena _arenaData)
	{
		weights = _weights;
		arena = _arenaData;
	}

	public static int GetBlockHP (int wave)
	{
	    // Wave 1 or lower uses InitialBlockHP; with BlockHPPerRound 5, wave 4 gives 5 + 4 = 9.
	    return wave <= 1 ? arena.InitialBlockHP : arena.BlockHPPerRound + wave;
	}
        
    private int GetBlocks(int wave, System.Random rand)
    {
        int blockRange = Mathf.Min(arena.BlockCountMax, arena.BlockCountMin + wave - 1);
        return rand.Next(2, blockRange + 1);
    }

    private int GetBonuses(System.Random rand)
    {
        return rand.Next(0, 3);
    }

	public static float GetChanceFor2xBlock (int wave)
	{
		// The chance rises by 0.01 per wave and is capped; a minimum of 0.1 at wave 5 gives 0.15,
		// unless MaxDoubleHPChance is lower.
		float chance = arena.MinDoubleHPChance + 0.01f * wave;
		return Mathf.Min (chance, arena.MaxDoubleHPChance);
	}

	public Row GenerateCustomRow(Assets.Scripts.GameLogic logic,List<RowObjectModel> objects)
	{ 			
		// Models are added exactly as given, with no padding, shuffling or position assignment.
		var row = Row.CreateRow(manager);		
			
		foreach(var model in objects)
			row.AddRowObject(model);
			
		return row;
	}
	
	public Row GenerateRow(Assets.Scripts.GameLogic logic)
	{
		var models = new List<RowObjectModel>();

		
		foreach(var weight in weights)
		{
			// Each entry's Weight is used directly as a probability for this row, so a weight of 1
			// or more always hits.
			if(Random.NextDouble() < weight.Weight)
			{
				// An entry with several board elements picks one of them uniformly at random.
				if(weight.BoardElements.Length > 1)
				{
					var objectType = weight.BoardElements[Random.Next(0,weight.BoardElements.Length)];

					models.Add(GetModelFromObject(logic, objectType));
				}
				else
				{
					models.Add(GetModelFromObject(logic, weight.BoardElements[0]));
				}
			}
		}

		// The cap is applied before shuffling, so when too many entries hit, the ones earlier in
		// the weight list are kept.
		models = models.Take(PlayerBoard.NumberOfBrickPerRow).ToList();
		
		
		// Unused slots are filled with Empty models, so the row always has NumberOfBrickPerRow
		// models.
		while (models.Count < PlayerBoard.NumberOfBrickPerRow)
			models.Add(new RowObjectModel(ObjectType.Empty));
				
		Utils.Shuffle(Random, models);
			

		var row = Row.CreateRow(manager);		
		
		for(int k = 0; k < PlayerBoard.NumberOfBrickPerRow; k++)
		{			
			var model = models[k];
			// A model's position is its slot index after the shuffle.
			model.Position = k;
            
            
			row.AddRowObject(model);
		}
		
		return row;
	}

	public RowObjectModel GetModelFromObject(Assets.Scripts.GameLogic logic, ObjectType objectType)
	{
		if(objectType.IsBrick())
		{
			var brickModel = new BrickObjectModel(objectType);

			brickModel.Value = GetBlockHP (logic.CurrentWave);
		
			// MaxValue is twice the base HP, and a roll below the wave's chance raises Value to
			// MaxValue.
			brickModel.MaxValue = (int)brickModel.Value * 2;
            double dChanceFor2X = Random.NextDouble();
            float chanceFor2X = GetChanceFor2xBlock (logic.CurrentWave);
				
			if(dChanceFor2X < chanceFor2X)
			{
				brickModel.Value = brickModel.MaxValue;
			}

			// Draws a rotation from 0 to 3.
			brickModel.HalfBrickRotation = (byte)Random.Next(0,4);			
			
			
			return brickModel;
		}

		return new RowObjectModel(objectType);
	}
	public float brickSideSize ()
	{
        int gapCount = 10;
		// Ten fixed gaps are subtracted from the board width before it is divided among the bricks
		// of a row.
		return (GameBounds.instance.GetWidth () - (spaceBetweenEachBrick * (gapCount))) / PlayerBoard.NumberOfBrickPerRow;
	}
    float _blockScaleAdjustment = 0.95f;
	Vector2 CalculateBrickScaleBasedOnNumberOfBricksPerRow ()
	{
		var brick = RowObject.CreateRowObject (ObjectType.Brick) as Brick;
		// The temporary brick is moved to a distant position before it is measured and is
		// destroyed once the scale is computed.
		brick.transform.position = new Vector3 (10000, 10000, 10000);
		Vector2 newBrickScale = new Vector2();
		float side = brickSideSize ();
		// Scales the brick so its sprite width comes out at 95% of the side size; y equals x to
		// keep the scale uniform.
		newBrickScale.x = _blockScaleAdjustment * (brick.transform.localScale.x * side) / brick.spriteRenderer.bounds.size.x;
		newBrickScale.y = newBrickScale.x;
		GameObject.Destroy (brick.gameObject);
		return newBrickScale;
	}
    public void SpawnBounceBonusAtCenterX(float y)
    {
        // The bounce bonus gets a new row of its own and is placed at x = 0.
        Row bounceBonusRow = Row.CreateRow(manager);
        RowObject bounceBonus = RowObject.CreateRowObject(ObjectType.BounceBonus);
        Vector2 pos = new Vector2();
        bounceBonus.transform.localScale = calculatedBrickScale;
        pos.x = 0;
        pos.y = y;
        bounceBonus.transform.position = pos;
        bounceBonusRow.Add(bounceBonus);
        bounceBonus.transform.SetParent(bounceBonusRow.transform);
    }

}
