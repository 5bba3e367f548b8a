// Keeps (true) or skips (false) an actor found by the level's and layers' GetActorAt searches.
public delegate bool FilterActorSearch(ActorBase _actor);
