using UnityEngine;
using ExtensionMethods;
using JsonFx.Json;

/**
 * Represents a remote call's HTTP response, parsed from the raw JSON response
 */
public class ApiResponse
{
	
	public ApiResponse ()
	{
		
	}
	
	public string Status { get; set; }
	
	public int Code { get; set; }
	
	public string Message { get; set; }
	
	public string Response { get; set; }
}
