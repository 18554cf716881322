/// <summary>
/// A plain holder for an ability's name and description.
/// </summary>
public class Ability {
	private string _name;
	private string _description;
	
	public string name {get {return _name;} set {_name = value;}}
	public string description {get {return _description;} set {_description = value;}}
}
