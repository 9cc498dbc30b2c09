using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("The game does not start yet: its scenes are still missing.");
		return 0;
	}
}
