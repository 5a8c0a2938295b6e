/*
 * Declares a parameterless callback type with no return value.
 */
namespace Integrity.Component
{
    public delegate void ButtonChange();
}
