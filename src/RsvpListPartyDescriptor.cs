/*
 * Parses an "rsvpListParty" reply into Rsvp objects and delivers the list, tag and error to the
 * one-off callback before the registered callbacks.
 */
using System.Collections.Generic;

public class RsvpListPartyDescriptor : MethodDescriptor<RsvpListPartyCallback> {
    public RsvpListPartyDescriptor( MethodCall invoke ) : base( "rsvpListParty", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Null on error; there is no "[]" shortcut here, so an empty reply is passed to
        // GetRSVPSFromResponse.
        List<Rsvp> output = null;

        if ( error == null ) {
            output = PersistenceManager.Instance.GetRSVPSFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (RsvpListPartyCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( RsvpListPartyCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
