/*
 * Declares a callback shape reporting success or failure with a string-keyed ranking.
 */
using System.Collections.Generic;

delegate void AfterLoad(AfterLoadResult result, Dictionary<string, int[]> ranking);

public enum AfterLoadResult { Success, Failed }
