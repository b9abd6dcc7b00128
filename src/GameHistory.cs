/// <summary>
/// Records one game as a date, a win flag and a numeric result, stored exactly as passed and
/// editable through plain properties.
/// </summary>
public class GameHistory
{
    private long _date;
    private bool _didWin;
    private long _result;

    public GameHistory(long date, bool didWin, long result)
	{
        _date = date;
        _didWin = didWin;
        _result = result;
    }

    public long Date
	{
        get { return _date; }
		set { _date = value; }
    }

    public bool DidWin
	{
        get { return _didWin; }
		set { _didWin = value; }
    }

    public long Result
	{
        get { return _result; }
		set { _result = value; }
    }
}
