namespace jalriNor.Achievements
{
	/// <summary>
	/// A daily-bonus entry; each day of the bonus has one state.
	/// </summary>
	public abstract class AbsDaily
	{
		public enum DailyState
		{
			CanNotReceive,
			CanReceive,
		}
	}
}
