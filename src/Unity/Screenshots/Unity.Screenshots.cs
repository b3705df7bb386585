/*
 * Tells whether screenshot bytes are raw or PNG-encoded.
 */
namespace Unity.Screenshots {
    public enum ScreenshotType {
        Raw = 0,
        Png = 1,
    }
}
