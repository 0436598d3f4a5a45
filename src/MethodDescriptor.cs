using System.Collections.Generic;

/**
 * Defines a the corresponding method in the JSON API.
 * Each method can have many external callbacks, and also one (or zero)
 *  transient callback (for transient calls). Transient callbacks are primarily used
 *  for tutorials and initialization calls. Please do not use them for any other purpose.
 */
public class MethodDescriptor<T>
{
	protected List<T> externalCallbacks;
	private MethodCall call;
	
	public MethodDescriptor (string name, MethodCall call)
	{
		Name = name;
		this.call = call;
		this.externalCallbacks = new List<T> ();
	}
	
	public string Name { get; private set; }
	
	public void Call (Dictionary<string, string> args, object tag, T transientCallback, bool skipCache)
	{
		call (Name, args, tag, new Translator (Translate), transientCallback, skipCache);
	}
	
	public void Call (Dictionary<string, string> args, object tag, T transientCallback)
	{
		Call (args, tag, transientCallback, false);
	}
	
	public void RegisterCallback (T callback)
	{
		externalCallbacks.Add (callback);
	}
	
	public void UnregisterCallback (T callback)
	{
		externalCallbacks.Remove (callback);
	}
	
	virtual protected void Translate (string response, object tag, object transientCallback, ExceptionWithCode error)
	{
	}
}
