/*
 * A Driver whose Commit, Terminate and Close all do nothing.
 */
namespace Crucible.Tracking {
	public class NullDriver : Driver {
		public override void Commit() {
		}
		
		public override void Terminate() {
		}
		
		public override void Close() {
		}
	}
}
