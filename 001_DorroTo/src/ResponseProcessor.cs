/*
 * Declares a public class whose only constructor does no work.
 */
namespace DorroTo
{
    public class ResponseProcessor
    {
        public ResponseProcessor()
        {

        }
    }
}
