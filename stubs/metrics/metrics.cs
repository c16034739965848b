// Stand-in for the analytics service the game reports to: it keeps each event and prints one line
// for it, and sends nothing anywhere.
using System;
using System.Collections.Generic;

public static class metrics
{
	public static List<string> events = new List<string>();

	static void log(string line)
	{
		events.Add(line);
		Console.WriteLine("metrics: " + line);
	}

	public static void Initialise()
	{
		log("Initialise");
	}

	public static void LogPlay()
	{
		log("Play");
	}

	public static void LogCustomMetric(string name)
	{
		log(name);
	}

	public static void LogCustomMetric(string name, string category)
	{
		log(name + " " + category);
	}

	public static void LogLevelCounterMetric(string name, int level)
	{
		log(name + " " + level);
	}

	public static void LogLevelMetric(string name, int level, int value)
	{
		log(name + " " + level + " " + value);
	}
}
