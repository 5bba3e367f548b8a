// The subject of Observer<Type>: keeps its observers and notifies them (BtmLevel notifies the switch observers).
public interface Subject<Type>
{
	/// <summary>
	/// Observers are typed by the same Type that NotifyObservers passes.
	/// </summary>
	void RegisterObserver(Observer<Type> _observer);
	void UnregisterObserver(Observer<Type> _observer);
	void NotifyObservers(Type _subject);
}
