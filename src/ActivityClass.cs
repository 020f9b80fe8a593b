/// <summary>
/// Declares two enums, one naming the activity items and one naming room fixtures and events; each
/// begins with none = 0, so an unassigned field of either type reads as none.
/// </summary>
public class ActivityClass
{
	public enum activityType
	{
		none = 0,
		football = 1,
		bouncingball = 2,
		waterballoon = 3,
		hairdryer = 4,
		hairdryerplug = 5,
		towel = 6,
		pillow = 7,
		stick = 8,
		feather = 9,
		bandaid = 10,
		cracker = 11,
		bed = 12,
		helmet = 13,
		sausage = 14,
		airplane = 15,
		cushion = 16,
		piratehat = 17,
		squeakytoy = 18,
		bouncingcloud = 19,
	}
	public enum roomActivityType
	{
		none = 0,
		bed = 1,
		curtain = 2,
		lamp = 3,
		lightswitch = 4,
		propeller = 5,
		radio = 6,
		sausagemachine = 7,
		socket = 8,
		waterbasin = 9,
		watertap = 10,
		window = 11,
		wheel = 12,
		thunderstorm = 13,
	}
}
