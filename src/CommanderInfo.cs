/// <summary>
/// Plain data holder for a commander: display names, an EnemyCommander value, level, hit points,
/// hand size and a nine-element int array named meta. The strings start empty rather than null, and
/// meta starts as nine zeros until it is replaced.
/// </summary>
public class CommanderInfo {
	private string _name = string.Empty;
	private string _versusName = string.Empty;
	private string _cardOwnerName = string.Empty;
	private EnemyCommander _enemyCommander;
	private int _level;
	private int _hp;
	private int _handSize;
	private int[] _meta = new int[9];
	
	public string name {get {return _name;} set {_name = value;}}
	public string versusName {get {return _versusName;} set {_versusName = value;}}
	public string cardOwnerName {get {return _cardOwnerName;} set {_cardOwnerName = value;}}
	public EnemyCommander enemyCommander {get {return _enemyCommander;} set {_enemyCommander = value;}}
	public int level {get {return _level;} set {_level = value;}}
	public int hp {get {return _hp;} set {_hp = value;}}
	public int handSize {get {return _handSize;} set {_handSize = value;}}
	public int[] meta {get {return _meta;} set {_meta = value;}}
}
