using Assets.Scripts.GameModels;

/// <summary>
/// One entry of an arena's WeightsData: with chance Weight (0..1) a new row gets one object, picked
/// at random from BoardElements.
/// </summary>
public class RandomizerWeightExtended
{
    public double Weight;
    public ObjectType[] BoardElements;
}
