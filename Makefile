# make: builds the stand-ins of stubs/, the three libraries, the tests and the example into out/,
# then runs the tests under Mono on a virtual display.
RUNNER = $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

test: build
	xvfb-run -a mono $(RUNNER) out/Tests.dll -noshadow

build:
	mkdir -p out
	gcc -shared -fPIC -O2 -o out/libcyusbserial.so stubs/cyusbserial/cyusbserial.c
	g++ -shared -fPIC -O2 -o out/libDataAcquisition.so stubs/DataAcquisition/DataAcquisition.cpp -lpthread
	dotnet build tests/Tests.csproj
	dotnet build example/Example.csproj

.PHONY: test build
