/*
 * Deserializes a "serverTime" JSON reply into a dictionary and hands it, with tag and error, to
 * the one-off callback, then each registered one.
 */
using System.Collections.Generic;
using JsonFx.Json;

public class ServerTimeDescriptor : MethodDescriptor<ServerTimeCallback> {
    public ServerTimeDescriptor( MethodCall invoke ) : base( "serverTime", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        Dictionary<string, object> output = new Dictionary<string, object>();

        // Tests response and login state, not error: a non-null reply is parsed even alongside an
        // error, and when logged out callbacks get the empty dictionary.
        if ( response != null && PersistenceManager.Instance.LoggedIn ) {
            JsonReader reader = new JsonReader( response );
            output = reader.Deserialize<Dictionary<string, object>>();
        }

        if ( transientCallback != null ) {
            ( (ServerTimeCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( ServerTimeCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
