// Stand-in for the Unity.Tasks namespace that ships with the Parse SDK (imported by the game, no member used).
namespace Unity.Tasks
{
	static class TasksNamespace { }
}
