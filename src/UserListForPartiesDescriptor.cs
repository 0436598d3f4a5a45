/*
 * Parses a reply to the "userListForParty" call into Rsvp objects and delivers the list, tag and
 * error to the one-off callback and then to each registered callback.
 */
using System.Collections.Generic;

public class UserListForPartiesDescriptor : MethodDescriptor<UserListForPartiesCallback> {
    public UserListForPartiesDescriptor( MethodCall invoke ) : base( "userListForParty", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Null on error, so callbacks must check error before using the list.
        List<Rsvp> output = null;

        if ( error == null ) {
            output = PersistenceManager.Instance.GetRSVPSFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (UserListForPartiesCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( UserListForPartiesCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
