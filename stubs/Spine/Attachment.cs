// Stand-in for the Spine runtime's Attachment (the runtime is not here): a named image that a slot
// shows; the art itself is not here, only the name.
namespace Spine
{
    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
