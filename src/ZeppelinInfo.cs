/// <summary>
/// Flight settings read by ZeppelinCC. Acceleration and Resistance set its steady speed, and
/// Altitude sets its cruise height.
/// </summary>
public class ZeppelinInfo : BuildingInfo
{
	public override System.Type InstantiationType => typeof(ZeppelinCC);
	public float Resistance = 1;
	public float Acceleration = 1;
	public float Altitude = 1;
}
