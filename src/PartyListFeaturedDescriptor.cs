/*
 * Converts a "partyListFeatured" reply into a list of parties and delivers it, with tag and error,
 * to the one-off callback before the registered ones.
 */
using System.Collections.Generic;

public class PartyListFeaturedDescriptor : MethodDescriptor<PartyListFeaturedCallback> {
    public PartyListFeaturedDescriptor( MethodCall invoke ) : base( "partyListFeatured", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Starts empty, so callbacks get an empty list rather than null on error or when the reply
        // is exactly "[]".
        List<Party> output = new List<Party>();

        if ( error == null && response != "[]" ) {
            output = PersistenceManager.Instance.GetPartiesFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (PartyListFeaturedCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( PartyListFeaturedCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
