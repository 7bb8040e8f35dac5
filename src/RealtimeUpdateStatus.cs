// The status code of a payment update pushed by the server (RealtimeUpdateData.Status).
public enum RealtimeUpdateStatus
{
	INITIATED,
	COMPLETED,
	FAILED
}
