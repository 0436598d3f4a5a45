/// <summary>
/// Reads the "rsvp" integer from an "rsvpCreate" reply and delivers it, with tag and error, to the
/// one-off callback before any registered callbacks.
/// </summary>
public class RsvpCreateDescriptor : MethodDescriptor<RsvpCreateCallback> {
    public RsvpCreateDescriptor( MethodCall invoke ) : base( "rsvpCreate", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Stays 0 if error is non-null, since parsing is skipped.
        int rsvp = 0;

        if ( error == null ) {
            rsvp = PersistenceManager.Instance.GetIntFromResponse( response, "rsvp" );
        }

        if ( transientCallback != null ) {
            ( (RsvpCreateCallback)transientCallback ).Invoke( rsvp, tag, error );
        }

        foreach ( RsvpCreateCallback callback in externalCallbacks ) {
            callback.Invoke( rsvp, tag, error );
        }
    }
}
