/*
 * Listener interface with one argument-less callback, LoadTrackComplete, for track loading.
 */
namespace Galtavex.Common
{
    public interface IFoxTrackListener
    {
        void LoadTrackComplete();
    }
}
