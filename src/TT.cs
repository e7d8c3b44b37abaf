/*
 * Static text helpers. The colour wrappers surround text with bracket tags built from startTag, a
 * hex colour, endStartTag and closeTag, the markup NGUI labels read. The number formatters handle
 * times, prices, distances and shortened currency. The int overloads convert the value to a string
 * and reuse the string versions.
 */
using UnityEngine;
using System;
using System.Globalization;

public class TT : MonoBehaviour
{
	public static string blue(int inVal)
	{
		return blue(string.Empty + inVal);
	}
	
	public static string realBlue(int inVal)
	{
		return realBlue(string.Empty + inVal);
	}
	
	public static string green(int inVal)
	{
		return green(string.Empty + inVal);
	}
	
	public static string red(int inVal)
	{
		return red(string.Empty + inVal);
	}
	
	/// <summary>
	/// Example: blue("x") gives "[DFC960]x[-]".
	/// </summary>
	public static string blue(string inString)
	{
		return  startTag + "DFC960" + endStartTag + inString + closeTag;
	}
	
	public static string realBlue(string inString)
	{
		return startTag + "6464DF" + endStartTag + inString + closeTag;
	}
	
	public static string black(string inString)
	{
		return startTag + "000000" + endStartTag + inString + closeTag;
	}
	
	public static string white(string inString)
	{
		return startTag + "FFFFFF" + endStartTag + inString + closeTag;
	}
	
	public static string slate(string inString)
	{
		return startTag + "181818" + endStartTag + inString + closeTag;
	}
	
	public static string grey(string inString)
	{
		return startTag + "666666" + endStartTag + inString + closeTag;
	}
	
	public static string green(string inString)
	{
		return startTag + "40EE40" + endStartTag + inString + closeTag;
	}
	
	public static string yellow(string inString)
	{
		return startTag + "E5E500" + endStartTag + inString + closeTag;
	}
	
	public static string red(string inString)
	{
		return startTag + "F83636" + endStartTag + inString + closeTag;
	}
	
	public static string alpha(string inString)
	{
		return startTag + "88FFFFFF" + endStartTag + inString + closeTag;
	}

	public static string formatTime(float inVal)
	{
		// Gives one optional decimal: 0.05 gives "0.0", 0.5 gives ".5" and then "0.5", 3 gives
		// "3.0", and 12.34 gives "12.3".
		string s = inVal.ToString("#.#");

		if (inVal < .1f) {
			s = "0.0";
		}
		else if (inVal < 1f) {
			s = "0" + s;
		}

		if (s.IndexOf(".") == -1) {
			s = s + ".0";
		}

		return s;
	}

	public static string price(int inVal){
		string seperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator.ToString();
		string s = inVal.ToString();
		string retVal = string.Empty;
		// Walks the digits right to left, putting the culture's group separator before every third
		// digit from the right while more digits remain. With a comma separator, 1234567 becomes
		// "1,234,567".
		for(int i = (s.Length - 1); i > -1; i-- ){
			retVal = s[i] + retVal;
			if(((s.Length - i)  % 3)==0 && i > 0){
				retVal = seperator + retVal;
			}
		}
		return retVal;
	}	
	
	/// <summary>
	/// Left-pads with zeros up to minSize: 7 becomes "07".
	/// </summary>
	public static string moarZeros(int inVal, int minSize = 2){
		string retVal = inVal.ToString();
		while(retVal.Length < minSize){
			retVal = "0" + retVal;
		}
		return retVal;
	}

	/// <summary>
	/// Always gives two decimals with grouping: 1234.5 gives "1,234.50", and 0.5 gives ".50", which
	/// becomes "0.50".
	/// </summary>
	public static string newFormatDistance(float inVal)
	{	
		string s = string.Format("{0:##,###.00}", inVal);

		if (s.IndexOf(".") == -1) {
			s = s + ".0";
		}
		if (s[0] == '.') {
			s = "0" + s;
		}
		
		return s;
	}
	
	/// <summary>
	/// Drops trailing decimals: 12 gives "12.0", and 0 gives an empty string that becomes "0.0".
	/// </summary>
	public static string formatDistance(float inVal)
	{	
		string s = System.String.Format("{0:##,###.##}", inVal);
		if (s.IndexOf(".") == -1) {
			s = s + ".0";
		}
		if (s[0] == '.') {
			s = "0" + s;
		}
		
		return s;
	}
	
	/// <summary>
	/// Keeps the first group of the grouped price, adds one digit from the second group unless that
	/// digit is 0, then adds a suffix chosen by the group count. 1234567 gives "1.2m" and 1034
	/// gives "1k"; values below 1000 return the price() output unchanged. An int has at most four
	/// groups, so "b" is the largest suffix reached.
	/// </summary>
	public static string formatLargeCurrency(int inVal){
		string preString = price(inVal);

		string seperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator.ToString();

		string deci = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

		string[] split = preString.Split(seperator[0]);
		if(split.Length > 1){
			string rVal = split[0];
			if(!(split[1][0] == '0')){
				rVal = rVal + deci;
				rVal = rVal + split[1][0];
			}
			
			string suffix = "bazillions";
			switch(split.Length){
				case 2:
					suffix = "k";
					break;
				case 3:
					suffix = "m";
					break;			
				case 4:
					suffix = "b";
					break;			
				case 5:
					suffix = "t";
					break;			
				case 6:
					suffix = "q";
					break;
			}
			rVal = rVal + suffix;

			return rVal;
		}else{
			return preString;
		}
	}

	public static void testNumberFormat(){
	}
	
	public static string startTag = "[";
	public static string endStartTag = "]";
	public static string closeTag = "[-]";
}
