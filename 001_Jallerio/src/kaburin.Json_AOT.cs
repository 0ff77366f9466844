/*
 * Registers LitJson converters once, in the static constructor that runs before the first ToObject
 * or ToJson call, then forwards both calls to LitJson.JsonMapper. Floats are written as doubles
 * and read back from doubles, and JSON ints can fill long fields.
 */
using LitJson;
using System;

public static class JsonMapper
{
	static ImporterFunc<double,float> importer_double_float;
	static ImporterFunc<int,long> importer_int_long;

	static JsonMapper ()
	{
		LitJson.JsonMapper.RegisterExporter<float> (delegate (float obj, JsonWriter writer) {
			writer.Write (Convert.ToDouble (obj));
		});

		if (importer_double_float == null)
			importer_double_float = Convert.ToSingle;
		LitJson.JsonMapper.RegisterImporter<double,float> (importer_double_float);
		
		if (importer_int_long == null)
			importer_int_long = Convert.ToInt64;
		LitJson.JsonMapper.RegisterImporter<int,long> (importer_int_long);

		LitJson.JsonMapper.RegisterExporter<DateTimeOffset> (delegate (DateTimeOffset dateTimeOffset, JsonWriter writer)
		{
		    // Written as the UTC binary value, "+", then the offset ticks; a +09:00 offset gives
		    // "…+324000000000". A negative offset yields "+-…", which Split('+') still reads.
		    var s = $"{dateTimeOffset.UtcDateTime.ToBinary()}+{dateTimeOffset.Offset.Ticks}";
		    writer.Write (s);
		});
	    LitJson.JsonMapper.RegisterImporter<string, DateTimeOffset> (delegate (string s)
	    {
	        var parts = s.Split('+');
	        return new DateTimeOffset(DateTime.FromBinary(long.Parse(parts[0]))).ToOffset(new TimeSpan(long.Parse(parts[1])));
	    });
	}

	public static T ToObject<T> (string json)
	{
		return LitJson.JsonMapper.ToObject<T> (json);
	}

	public static string ToJson (object obj)
	{
		return LitJson.JsonMapper.ToJson (obj);
	}
}
