// Stand-in for the More Effective Coroutines asset (namespace MEC). This is a stand-in written from the game's
// callers, not the real library: the game imports the namespace without using anything in it.
namespace MEC {

	// A namespace needs a type to exist.
	internal static class Placeholder {
	}
}
