/// <summary>
/// Reads the "rsvp" integer from a "partyJoin" reply and passes it, with the caller's tag and any
/// error, to the one-off callback and then to each registered callback.
/// </summary>
public class PartyJoinDescriptor : MethodDescriptor<PartyJoinCallback> {
    public PartyJoinDescriptor( MethodCall invoke ) : base( "partyJoin", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Stays 0 when error is set, so callers must check error before trusting this value.
        int rsvp = 0;

        if ( error == null ) {
            rsvp = PersistenceManager.Instance.GetIntFromResponse( response, "rsvp" );
        }

        if ( transientCallback != null ) {
            ( (PartyJoinCallback)transientCallback ).Invoke( rsvp, tag, error );
        }

        foreach ( PartyJoinCallback callback in externalCallbacks ) {
            callback.Invoke( rsvp, tag, error );
        }
    }
}
