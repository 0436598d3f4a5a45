/// <summary>
/// Declares activation, deactivation, transition-completion and SeeAndDoPush notifications that an
/// implementer must handle.
/// </summary>
interface IStateControl
{
	void Activate ();

	void Deactivate ();

	void CompletedTransition ();

	void SeeAndDoPush ();
}
