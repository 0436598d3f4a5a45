/// <summary>
/// Reads the "location" integer from an "rsvpArrive" reply and passes it, with tag and error, to
/// the one-off callback and then to each registered callback.
/// </summary>
public class RSVPArriveDescriptor : MethodDescriptor<RSVPArriveCallback> {
    public RSVPArriveDescriptor( MethodCall invoke ) : base( "rsvpArrive", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Left at 0 when the call failed; only error tells this apart from a real 0.
        int output = 0;

        if ( error == null ) {
            output = PersistenceManager.Instance.GetIntFromResponse( response, "location" );
        }

        if ( transientCallback != null ) {
            ( (RSVPArriveCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( RSVPArriveCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
