/*
 * Stand-in for the two functions of Windows' kernel32.dll that SysaVo.WinForms calls through
 * P/Invoke (VectorUtils: QueryPerformanceFrequency and QueryPerformanceCounter), for Mono on
 * Linux. SysaVo.WinForms.dll.config maps kernel32.dll's entries to this library. The counter
 * is the monotonic clock in nanoseconds, so the frequency is 10^9 ticks per second.
 */
#include <stdint.h>
#include <time.h>

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000LL;
	return 1;
}

int QueryPerformanceCounter(int64_t *counter)
{
	struct timespec ts;
	if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
		return 0;
	*counter = (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
	return 1;
}
