///Whether the cursor is locked to the camera or free
public enum MouseState { Locked, Free }
