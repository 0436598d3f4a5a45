/*
 * Converts a "partyListPublic" reply into a list of parties, then invokes the one-off callback
 * followed by each registered callback with that list, the tag and the error.
 */
using System.Collections.Generic;

public class PartyListPublicDescriptor : MethodDescriptor<PartyListPublicCallback> {
    public PartyListPublicDescriptor( MethodCall invoke ) : base( "partyListPublic", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        List<Party> output = new List<Party>();

        // A reply of exactly "[]" skips parsing and leaves the empty list from above.
        if ( error == null && response != "[]" ) {
            output = PersistenceManager.Instance.GetPartiesFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (PartyListPublicCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( PartyListPublicCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
