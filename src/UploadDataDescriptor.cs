/// <summary>
/// Completes an "uploadData" call by notifying the one-off callback and then each registered
/// callback, with the tag and error only.
/// </summary>
public class UploadDataDescriptor : MethodDescriptor<UploadDataCallback> {
    public UploadDataDescriptor( MethodCall invoke ) : base( "uploadData", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        // Never assigned from the response, so callbacks always receive null.
        string output = null;

        if ( transientCallback != null ) {
            ( (UploadDataCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( UploadDataCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
