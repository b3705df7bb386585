/// <summary>
/// One named value of an analytics event.
/// </summary>
public class AnalyticsData
{
    public readonly string name;
    public readonly object value;

    public AnalyticsData(string name, object value)
    {
        this.name = name;
        this.value = value;
    }
}
