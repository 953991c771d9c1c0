// Stand-in for the host game's API (FMOD Studio events): a timeline that frame time moves on, no sound.
namespace FMOD.Studio;

public class EventDescription(int lengthMs)
{
	public void getLength(out int length) => length = lengthMs;
}

public class EventInstance(int lengthMs)
{
	private readonly EventDescription description = new(lengthMs);
	private float position;
	private bool released;

	/// <summary>A released event gives no description.</summary>
	public void getDescription(out EventDescription value) => value = released ? null : description;
	public void getTimelinePosition(out int value) => value = (int)position;

	internal void Release() => released = true;

	/// <summary>Moves the timeline on; false once the event has reached its end and is released.</summary>
	internal bool Advance(float ms)
	{
		position = System.Math.Min(position + ms, lengthMs);
		released |= position >= lengthMs;
		return !released;
	}
}
