/*
 * Deserializes a "partyLocationInfo" reply as a JSON array with JsonFx and delivers it, with tag
 * and error, to the one-off callback and then to each registered callback.
 */
using System;
using JsonFx.Json;

public class PartyLocationInfoDescriptor : MethodDescriptor<PartyLocationInfoCallback> {
    public PartyLocationInfoDescriptor( MethodCall invoke ) : base( "partyLocationInfo", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Remains null when error is set, so callbacks get null, not an empty array, on failure.
        System.Array output = null;

        if ( error == null ) {
            JsonReader reader = new JsonReader( response );
            output = reader.Deserialize<System.Array>();
        }

        if ( transientCallback != null ) {
            ( (PartyLocationInfoCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( PartyLocationInfoCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
