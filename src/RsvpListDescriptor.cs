/*
 * Parses an "rsvpList" reply into a list of Rsvp objects and passes it, with tag and error, to the
 * one-off callback and then to each registered callback.
 */
using System.Collections.Generic;

public class RsvpListDescriptor : MethodDescriptor<RsvpListCallback> {
    public RsvpListDescriptor( MethodCall invoke ) : base( "rsvpList", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Unlike the party list descriptors, this stays null on error rather than empty.
        List<Rsvp> output = null;

        if ( error == null ) {
            output = PersistenceManager.Instance.GetRSVPSFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (RsvpListCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( RsvpListCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
