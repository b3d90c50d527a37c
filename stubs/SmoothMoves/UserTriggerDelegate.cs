// Plain stand-in for the SmoothMoves bone animator's user-trigger callback type.
namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);
}
