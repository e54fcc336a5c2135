///Join an existing room or create a new one
public enum Room { Join, Create }
