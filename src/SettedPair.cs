/*
 * XML-serializable string key/value pairs and an array wrapper. FirebaseRemoteConfig saves and
 * loads these. The parameterless constructors are there for XML deserialization.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class PairArray {
    public Pair[] pairs = new Pair[0];

    public PairArray() {
    }

    public PairArray(Pair[] pairs) {
        this.pairs = pairs;
    }
}

[Serializable]
public class Pair {
    public string key;
    public string value;

    /// <summary>
    /// Empty strings, not null, are the defaults.
    /// </summary>
    public Pair() {
        this.key = string.Empty;
        this.value = string.Empty;
    }
    
    public Pair(string key, string value) {
        this.key = key;
        this.value = value;
    }
}
