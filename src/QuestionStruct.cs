/*
 * Row of the Question table: theme, text, answer, point cost and a revealed flag.
 */
using SQLite4Unity3d;

[System.Serializable]
[Table ("Question")]
public class QuestionStruct {
    public string Theme { get; set; }
    public string Question { get; set; }
    public string Answer { get; set; }
    public int Cost { get; set; }

    public bool IsShowed { get; set; }
}
