/*
 * Keeps every die in the static diceList, keyed by object name, with its table number and an index
 * into dGroups, the list of roll-rule strings shared by dice with identical settings. Adding a die
 * reads the active panel's settings into such a string, reuses an equal entry or appends one, and
 * asks Dice2 to build the object. dArray and dValues give each type's face labels and scored
 * values, and setFaces replaces them for custom types. The get and load methods turn tables,
 * groups and custom types into '|'-joined strings and back; dice store only group indices, so a
 * saved dice string keeps its meaning only with the dGroups string saved beside it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Dice manager: the dice on every table, their groups of roll rules and the face labels and
/// values of every type. Dice2 builds each die object, newfaceloader the faces of custom types.
/// </summary>
public class Dice : MonoBehaviour
{
	public Dice2 dice2;
	private newfaceloader fl = new newfaceloader();
	/// <summary>
	/// Static and never reset, so names stay unique after removals; diceList.Add would throw on a
	/// repeated name.
	/// </summary>
	private static int dieCount = 0;
	
	// One group a string: type;blind;bonus;exploding;penetrating;drop-lowest;keep-highest;target;reroll-ones
	public static ArrayList dGroups = new ArrayList();
	/// <summary>
	/// Keyed by GameObject name ("die1", "die2", …), which is how commands and removeDie find a
	/// die.
	/// </summary>
	public static Dictionary<string, RollingDie> diceList = new Dictionary<string, RollingDie>();
	/// <summary>
	/// Index i of a type's labels matches index i of its values: face 9 of d% shows "00" and scores
	/// 0, and dF faces score -1, 0 or +1.
	/// </summary>
	public static Dictionary<string, string[]> dArray = new Dictionary<string, string[]>() {
		{ "d2", labels(1, 2) }, { "d4", labels(1, 4) }, { "d6", labels(1, 6) }, { "d6p", labels(1, 6) },
		{ "d8", labels(1, 8) }, { "dC", labels(1, 8) }, { "d10", labels(1, 10) },
		{ "d0_9", new[]{ "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" } },
		{ "d%", new[]{ "10", "20", "30", "40", "50", "60", "70", "80", "90", "00" } },
		{ "d12", labels(1, 12) }, { "d20", labels(1, 20) },
		{ "dF", new[]{ "-", "-", "0", "0", "+", "+" } }};
	public static Dictionary<string, int[]> dValues = new Dictionary<string, int[]>() {
		{ "d2", values(1, 2) }, { "d4", values(1, 4) }, { "d6", values(1, 6) }, { "d6p", values(1, 6) },
		{ "d8", values(1, 8) }, { "dC", values(1, 8) }, { "d10", values(1, 10) },
		{ "d0_9", new[]{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 } },
		{ "d%", new[]{ 10, 20, 30, 40, 50, 60, 70, 80, 90, 0 } },
		{ "d12", values(1, 12) }, { "d20", values(1, 20) },
		{ "dF", new[]{ -1, -1, 0, 0, 1, 1 } }};
	
	/// <summary>
	/// values(1, 6) gives {1, 2, 3, 4, 5, 6}.
	/// </summary>
	private static int[] values(int from, int to){
		return Enumerable.Range(from, to - from + 1).ToArray();
	}
	
	private static string[] labels(int from, int to){
		return values(from, to).Select(v => v.ToString()).ToArray();
	}
	
	/// <summary>
	/// A snapshot list, so callers may remove dice from diceList while iterating it.
	/// </summary>
	private static IEnumerable<RollingDie> onTable(int table){
		return diceList.Values.Where(d => d.tableNum == table).ToList();
	}
	
	/// <summary>
	/// A die of the "type-colour" chosen in the gallery, on the active table, in the group of the
	/// roll rules of the panel in use.
	/// </summary>
	public void addDie(string galleryDie){
		// "d6-red" gives type d6 and colour red; only the first two parts are used.
		string[] gd = galleryDie.Split('-');
		// demo.p_mode chooses shtorka1's settings, otherwise shtorka2's.
		string g = demo.p_mode
			? group(gd[0], shtorka1.BlindDraw, shtorka1.bonusMod, shtorka1.toggleBoolExpl, shtorka1.toggleBoolPenetr,
				shtorka1.DropLowest, shtorka1.TakeHighest, shtorka1.TargetCount, shtorka1.toggleBoolRerollOnes)
			: group(gd[0], shtorka2.BlindDraw, shtorka2.bonusMod, shtorka2.toggleBoolExpl, shtorka2.toggleBoolPenetr,
				shtorka2.DropLowest, shtorka2.TakeHighest, shtorka2.TargetCount, shtorka2.toggleBoolRerollOnes);
		// ArrayList.Add returns the new index; dice added with equal settings get the same group.
		int grp = dGroups.IndexOf(g);
		if(grp < 0) grp = dGroups.Add(g);
		addDie(gd[0], gd[1], demo.table, grp);
	}
	
	private string group(string type, int blind, int bonus, bool expl, bool penetr, int dropLowest, int takeHighest, int target, bool rerollOnes){
		// Example: type d6, no blind, bonus 2, exploding on, all else off gives
		// "d6;;+2;True;False;;;;False". Bonus 0 stays "0" and negative bonuses keep their own
		// sign.
		return string.Join(";", new[]{ type, count(blind), (bonus > 0 ? "+" : string.Empty) + bonus, expl.ToString(), penetr.ToString(),
			count(dropLowest), count(takeHighest), count(target), rerollOnes.ToString() });
	}
	
	/// <summary>
	/// Zero becomes an empty field, which makeBlindDraw treats as no blind draw.
	/// </summary>
	private string count(int n){
		return (n == 0) ? string.Empty : n.ToString();
	}
	
	private void addDie(string type, string color, int table, int grp){
		// Drops the die within ±3 on X and Z, 1 to 2 high.
		Vector3 pos = new Vector3(Random.Range(-3f, 3f), 1f + Random.value, Random.Range(-3f, 3f));
		GameObject go = dice2.createDie(type, pos, Random.rotation.eulerAngles, dieScale(), color);
		go.tag = "die";
		// Incremented first, so the first die is "die1".
		go.name = "die" + (++dieCount);
		RollingDie rd = new RollingDie(go, type, grp);
		rd.color = color;
		rd.tableNum = table;
		diceList.Add(go.name, rd);
	}
	
	private float dieScale(){
		// dieSize 1 gives scale 0.4.
		return 0.4f * demo.dieSize;
	}
	
	public void removeDie(string name){
		// Throws KeyNotFoundException for a name not in diceList.
		Destroy(diceList[name].gameObject);
		diceList.Remove(name);
	}
	
	public void removeDiceOnTable(int table){
		foreach(RollingDie rd in onTable(table)) removeDie(rd.gameObject.name);
	}
	
	public void disableDice(int table){
		foreach(RollingDie rd in onTable(table)) rd.gameObject.SetActiveRecursively(false);
	}
	
	public void enableDice(int table){
		foreach(RollingDie rd in onTable(table)) rd.gameObject.SetActiveRecursively(true);
	}
	
	public void setRemoveMode(int table){
		// Remove mode shows every die on the table with its success-highlight shader;
		// unsetRemoveMode restores origShader.
		foreach(RollingDie rd in onTable(table)) rd.die.renderer.material.shader = rd.die.highlightSuccShader;
	}
	
	public void unsetRemoveMode(int table){
		foreach(RollingDie rd in onTable(table)) rd.die.renderer.material.shader = rd.die.origShader;
	}
	
	public int countdType(string dType = ""){
		// An empty type counts every die on the active table.
		return onTable(demo.table).Count(d => dType == string.Empty || d.type == dType);
	}
	
	public bool isRolling(int table){
		return onTable(table).Any(d => d.rolling);
	}
	
	public bool isRolling(string name){
		return diceList[name].rolling;
	}
	
	public void toggleDieFreeze(string name){
		RollingDie rd = diceList[name];
		if(rd.frozen) rd.unfreezeDie(); else rd.freezeDie();
		rd.frozen = !rd.frozen;
	}
	
	public void unfreezeAllDice(){
		foreach(RollingDie rd in diceList.Values.Where(d => d.frozen)){
			rd.unfreezeDie();
			rd.frozen = false;
		}
	}
	
	public void randomRoll(int table){
		// Frozen and sleeping dice are not kicked.
		foreach(RollingDie rd in onTable(table).Where(d => !d.frozen && !d.sleeping)) rd.die.kickDie();
	}
	
	public void randomRoll(int table, Vector3 dir){
		foreach(RollingDie rd in onTable(table).Where(d => !d.frozen && !d.sleeping)) rd.die.kickDie(dir);
	}
	
	/// <summary>
	/// In each group with a blind-draw count N, all but N of its dice on the table, picked at
	/// random, sleep this roll.
	/// </summary>
	public void makeBlindDraw(int table){
		for(int i = 0; i < dGroups.Count; i++){
			string blind = (dGroups[i] as string).Split(';')[1];
			if(blind == string.Empty) continue;
			List<RollingDie> grDice = onTable(table).Where(d => d.grp == i).ToList();
			// With blind 2 and 5 group dice on the table, 3 are put to sleep; with 2 or fewer none
			// are. A picked die leaves the list so it is not picked twice; sleep lasts until
			// unsleepAllDice.
			for(int n = grDice.Count - Int32.Parse(blind); n > 0; n--){
				RollingDie rd = grDice[Random.Range(0, grDice.Count)];
				rd.sleeping = true;
				grDice.Remove(rd);
			}
		}
	}
	
	public static void unsleepAllDice(int table){
		foreach(RollingDie rd in onTable(table)) rd.sleeping = false;
	}
	
	// Dice strings: dice joined by '|', fields by ','.
	public string getDiceOnTable(int table){
		// E.g. "d6,red,0|d20,blue,1": type, colour, group index.
		return string.Join("|", onTable(table).Select(d => d.type + "," + d.color + "," + d.grp).ToArray());
	}
	
	public void setDiceOnTable(int table, string dice){
		// Without this check "" would split to one empty record and Int32.Parse would throw.
		if(dice == string.Empty) return;
		foreach(string d in dice.Split('|')){
			string[] f = d.Split(',');
			addDie(f[0], f[1], table, Int32.Parse(f[2]));
		}
	}
	
	public string getCurrentTables(){
		// Like getDiceOnTable with the table number first: "0,d6,red,0".
		return string.Join("|", diceList.Values.Select(d => d.tableNum + "," + d.type + "," + d.color + "," + d.grp).ToArray());
	}
	
	public void loadCurrentTables(string dice){
		if(dice == string.Empty) return;
		foreach(string d in dice.Split('|')){
			string[] f = d.Split(',');
			addDie(f[1], f[2], Int32.Parse(f[0]), Int32.Parse(f[3]));
		}
	}
	
	public string getDiceGroups(){
		return string.Join("|", dGroups.Cast<string>().ToArray());
	}
	
	public void loadDiceGroups(string groups){
		// Cleared first so loading replaces the groups; an empty string leaves no groups rather
		// than one empty group.
		dGroups.Clear();
		if(groups != string.Empty) dGroups.AddRange(groups.Split('|'));
	}
	
	// Custom types: types joined by '|', fields by ';', labels and values by ','.
	public string getDiceTypes(){
		// Only types whose fourth dList field is "custom" are saved, each with its labels and
		// values from dArray and dValues.
		return string.Join("|", Dice2.dList.Where(t => t.Value[3] == "custom")
			.Select(t => string.Join(";", new[]{ t.Key, t.Value[0], t.Value[1], t.Value[2],
				string.Join(",", dArray[t.Key]), string.Join(",", dValues[t.Key].Select(v => v.ToString()).ToArray()) })).ToArray());
	}
	
	public void loadDiceTypes(string types){
		if(types == string.Empty) return;
		foreach(string t in types.Split('|')){
			string[] f = t.Split(';');
			// A type already known is not registered again, but its faces are still overwritten.
			if(!Dice2.dList.ContainsKey(f[0])) dice2.addNewDiceType(f[0], Int32.Parse(f[1]), f[2], f[3]);
			setFaces(f[0], f[4], f[5]);
		}
	}
	
	private void setFaces(string name, string title, string summ){
		dArray[name] = title.Split(',');
		// Int32.Parse throws on a value that is not a number.
		dValues[name] = summ.Split(',').Select(v => Int32.Parse(v)).ToArray();
	}
	
	/// <summary>
	/// Builds the face atlas and its normal map from the pictures bgname1.png … in the data folder;
	/// title holds the face labels and summ the face values, each separated by ','.
	/// </summary>
	public void addNewDiceType(string name, int faceType, string title, string summ, string bgname){
		string[] tx = fl.createTexture(bgname, faceType);
		dice2.addNewDiceType(name, faceType, tx[1], tx[2]);
		setFaces(name, title, summ);
	}
	
	public void deleteDiceType(string name){
		// Copied to a list because removeDie changes diceList; dice of this type go from every
		// table.
		foreach(RollingDie rd in diceList.Values.Where(d => d.type == name).ToList()) removeDie(rd.gameObject.name);
		dice2.deleteDiceType(name);
		dArray.Remove(name);
		dValues.Remove(name);
	}
	
	public void resizeDice(){
		// Applies the current dieSize to dice on every table.
		foreach(RollingDie rd in diceList.Values) rd.gameObject.transform.localScale = dieScale() * Vector3.one;
	}
}
