// A system the SystemLoader starts once every system it depends on has loaded.
public interface LoadableSystem
{
	bool IsLoaded();
	void StartLoad();
	LoadableSystem[] GetDependencies();
}
