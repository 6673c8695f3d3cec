namespace FENRERA
{
	/// <summary>
	/// Decides whether adding or removing a handler also fires the last stored value, and to whom.
	/// </summary>
	public enum EventCondition
	{
		FireToNoSubscriber = 0x00,				/* Do not fire to any subscriber */
		FireToCurrentSubscriber = 0x01,			/* Immediately fire to current subscriber ( Make a new subscriber to get event immediately ) */
		FireToAllSubscribers = 0x02,			/* Immediately fire to all subscriber */
	}
}
