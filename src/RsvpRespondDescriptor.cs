/// <summary>
/// Reads the "rsvp" integer from an "rsvpRespond" reply and passes it, with tag and error, to the
/// one-off callback and then to each registered callback.
/// </summary>
public class RsvpRespondDescriptor : MethodDescriptor<RsvpRespondCallback> {
    public RsvpRespondDescriptor( MethodCall invoke ) : base( "rsvpRespond", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Delivered as 0 when error is set.
        int rsvp = 0;

        if ( error == null ) {
            rsvp = PersistenceManager.Instance.GetIntFromResponse( response, "rsvp" );
        }

        if ( transientCallback != null ) {
            ( (RsvpRespondCallback)transientCallback ).Invoke( rsvp, tag, error );
        }

        foreach ( RsvpRespondCallback callback in externalCallbacks ) {
            callback.Invoke( rsvp, tag, error );
        }
    }
}
