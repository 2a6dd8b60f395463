/*
 * Declares a single operation: a step that takes one ClassInfo and returns another.
 */
namespace XMLGenerateLIB
{
    public interface IClass
    {
        ClassInfo Execute(ClassInfo inputData);
    }
}
