// Stands in for the VBXSE sprite engine: a run of a sprite's frames.
namespace VBXSE {
    public class Animation {
        public string name;
        public string firstFrame;
        public int frameCount;
        public float millisecondsPerFrame;

        public Animation(string name, string firstFrame, int frameCount, float millisecondsPerFrame) {
            this.name = name;
            this.firstFrame = firstFrame;
            this.frameCount = frameCount;
            this.millisecondsPerFrame = millisecondsPerFrame;
        }
    }
}
