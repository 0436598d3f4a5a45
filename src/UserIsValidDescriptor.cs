/// <summary>
/// Parses a "userIsValid" reply, which must be plain integer text, and passes the number with tag
/// and error to the one-off callback and then each registered one.
/// </summary>
public class UserIsValidDescriptor : MethodDescriptor<UserIsValidCallback> {
    public UserIsValidDescriptor( MethodCall invoke ) : base( "userIsValid", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        int output = 0;

        if ( error == null ) {
            // int.Parse throws on null or non-numeric text, so no callback runs in that case.
            output = int.Parse( response );
        }

        if ( transientCallback != null ) {
            ( (UserIsValidCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( UserIsValidCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
