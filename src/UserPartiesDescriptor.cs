/*
 * Converts a "userParties" reply into a list of parties and passes it, with tag and error, to the
 * one-off callback and then to each registered callback in order.
 */
using System.Collections.Generic;

public class UserPartiesDescriptor : MethodDescriptor<UserPartiesCallback> {
    public UserPartiesDescriptor( MethodCall invoke ) : base( "userParties", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        List<Party> output = new List<Party>();

        // An exact "[]" reply or an error skips parsing, leaving an empty list.
        if ( error == null && response != "[]" ) {
            output = PersistenceManager.Instance.GetPartiesFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (UserPartiesCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( UserPartiesCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
