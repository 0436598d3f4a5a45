/// <summary>
/// Reads the "rsvp" integer from an "rsvpForParty" reply and hands it, with tag and error, to the
/// one-off callback and then to every registered callback.
/// </summary>
public class RsvpForPartyDescriptor : MethodDescriptor<RsvpForPartyCallback> {
    public RsvpForPartyDescriptor( MethodCall invoke ) : base( "rsvpForParty", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        int rsvp = 0;

        if ( error == null ) {
            rsvp = PersistenceManager.Instance.GetIntFromResponse( response, "rsvp" );
        }

        // The one-off callback is cast to this descriptor's callback type; any other type throws
        // InvalidCastException before the registered callbacks run.
        if ( transientCallback != null ) {
            ( (RsvpForPartyCallback)transientCallback ).Invoke( rsvp, tag, error );
        }

        foreach ( RsvpForPartyCallback callback in externalCallbacks ) {
            callback.Invoke( rsvp, tag, error );
        }
    }
}
