/*
 * Exposes fonts assigned in the inspector through a static reference set in Awake: ten def fonts,
 * then jap and chi sets of four fonts each.
 */
using UnityEngine;

public class InkedFonts : MonoBehaviour
{
	public static InkedFonts inkedFonts;
	
	public Font defAdam;
	public Font defCreator1;
	public Font defCreator2;
	public Font defDemon;
	public Font defUi1;
	public Font defUi2;
	public Font defUi3;
	public Font defUi4;
	public Font defUi5;
	public Font defUi6;

	public Font japAdam;
	public Font japCreator;
	public Font japDemon;
	public Font japUi;
	
	public Font chiAdam;
	public Font chiCreator;
	public Font chiDemon;
	public Font chiUi;

	void Awake()
	{
		inkedFonts = this;
	}
}
