/*
 * Contract for adding and removing CameraDistanceEvent registrations with a manager.
 */
namespace Integrity.Component
{
    public interface ICameraDistanceManagerService
    {
        void Register(CameraDistanceEvent cde);
        void UnRegister(CameraDistanceEvent cde);   
    }
}
