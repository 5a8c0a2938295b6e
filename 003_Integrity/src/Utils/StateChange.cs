/*
 * Declares a parameterless callback type with no return value.
 */
namespace Integrity.Utils
{
    public delegate void StateChange();
}
