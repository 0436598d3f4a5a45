/// <summary>
/// Reads the "count" integer from an "rsvpCount" reply and passes it, with tag and error, to the
/// one-off callback first and then to each registered callback.
/// </summary>
public class RsvpCountDescriptor : MethodDescriptor<RsvpCountCallback> {
    public RsvpCountDescriptor( MethodCall invoke ) : base( "rsvpCount", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // On error callbacks receive 0, the same as a genuine zero count.
        int output = 0;

        if ( error == null ) {
            output = PersistenceManager.Instance.GetIntFromResponse( response, "count" );
        }

        if ( transientCallback != null ) {
            ( (RsvpCountCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( RsvpCountCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
