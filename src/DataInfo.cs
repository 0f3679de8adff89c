/// <summary>
/// InfoCollection subtype that DataRepo gathers; it adds no members.
/// </summary>
public class DataInfo : InfoCollection
{
  
}
