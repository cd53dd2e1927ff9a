/// <summary>
/// Two eight-member enums numbering dreams and the levels within them.
/// </summary>
public enum DreamNumber { Dream1, Dream2, Dream3, Dream4, Dream5, Dream6, Dream7, Dream8 }
public enum DreamLevelNumber {Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8}
