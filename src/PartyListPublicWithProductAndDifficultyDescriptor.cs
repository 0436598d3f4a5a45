/*
 * Parses a "partyListPublicWithProductAndDifficulty" reply into parties and hands the list, tag
 * and error to the one-off callback first, then to every registered callback in list order.
 */
using System.Collections.Generic;

public class PartyListPublicWithProductAndDifficultyDescriptor : MethodDescriptor<PartyListPublicWithProductAndDifficultyCallback> {
    public PartyListPublicWithProductAndDifficultyDescriptor( MethodCall invoke ) : base( "partyListPublicWithProductAndDifficulty", invoke ) { }

    protected override void Translate( string response, object tag, object transientCallback, ExceptionWithCode error ) {
        base.Translate( response, tag, transientCallback, error );
        List<Party> output = new List<Party>();

        // Parsing runs only when there is no error and the reply is not the literal "[]";
        // otherwise the empty list above is delivered.
        if ( error == null && response != "[]" ) {
            output = PersistenceManager.Instance.GetPartiesFromResponse( response );
        }

        if ( transientCallback != null ) {
            ( (PartyListPublicWithProductAndDifficultyCallback)transientCallback ).Invoke( output, tag, error );
        }

        foreach ( PartyListPublicWithProductAndDifficultyCallback callback in externalCallbacks ) {
            callback.Invoke( output, tag, error );
        }
    }
}
