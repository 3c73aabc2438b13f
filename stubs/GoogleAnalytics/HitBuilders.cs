// Stand-in for the Google Analytics V4 Unity plug-in's hit builders and fields (analytics service client): plain holders of what the game sets.
public class Field
{
    private readonly string parameter;

    public Field(string parameter)
    {
        this.parameter = parameter;
    }

    public override string ToString()
    {
        return parameter;
    }
}

public static class Fields
{
    /// <summary>Custom dimension parameter; the game appends the dimension index.</summary>
    public static readonly Field CUSTOM_DIMENSION = new Field("&cd");
}

public class EventHitBuilder
{
    internal string category = string.Empty;
    internal string action = string.Empty;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        action = eventAction;
        return this;
    }
}

public class TimingHitBuilder
{
    internal string category = string.Empty;
    internal string name = string.Empty;
    internal long interval;

    public TimingHitBuilder SetTimingCategory(string timingCategory)
    {
        category = timingCategory;
        return this;
    }

    public TimingHitBuilder SetTimingName(string timingName)
    {
        name = timingName;
        return this;
    }

    public TimingHitBuilder SetTimingInterval(long timingInterval)
    {
        interval = timingInterval;
        return this;
    }
}

public class SocialHitBuilder
{
    internal string network = string.Empty;
    internal string action = string.Empty;
    internal string target = string.Empty;

    public SocialHitBuilder SetSocialNetwork(string socialNetwork)
    {
        network = socialNetwork;
        return this;
    }

    public SocialHitBuilder SetSocialAction(string socialAction)
    {
        action = socialAction;
        return this;
    }

    public SocialHitBuilder SetSocialTarget(string socialTarget)
    {
        target = socialTarget;
        return this;
    }
}

public class TransactionHitBuilder
{
    internal string affiliation = string.Empty;
    internal double revenue;
    internal string currencyCode = string.Empty;
    internal string transactionID = string.Empty;

    public TransactionHitBuilder SetAffiliation(string value)
    {
        affiliation = value;
        return this;
    }

    public TransactionHitBuilder SetRevenue(double value)
    {
        revenue = value;
        return this;
    }

    public TransactionHitBuilder SetCurrencyCode(string value)
    {
        currencyCode = value;
        return this;
    }

    public TransactionHitBuilder SetTransactionID(string value)
    {
        transactionID = value;
        return this;
    }
}
