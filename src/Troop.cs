/*
 * Plain troop data: attack, health and a Type, whose first member, None, is the default for a new
 * Troop.
 */
using UnityEngine;

public class Troop {

	public enum Type {None, Soldier, Mutate, Vehicle, Structure, Instant, TargetLane, AllLanes}
	private int _attackPoints;
	private int _healthPoints;
	private Type _type;
	
	public int attackPoints {get {return _attackPoints;} set {_attackPoints = value;}}
	public int healthPoints {get {return _healthPoints;} set {_healthPoints = value;}}
	public Type type {get {return _type;} set {_type = value;}}
}
