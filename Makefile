# make test: builds the program, the stand-ins and the tests, then runs the tests under Xvfb.
# make run: builds and starts the program (under xvfb-run -a when no display is set).
RUNNER := $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
EXE := src/FreeUploaderForFacebook/bin/Debug/net48/FreeUploaderForFacebook.exe
XRUN := $(if $(DISPLAY),,xvfb-run -a)

build:
	dotnet build tests/Tests.csproj

test: build
	HOME=$$(mktemp -d) xvfb-run -a mono $(RUNNER) tests/bin/Debug/net48/Tests.dll -noshadow

run: build
	$(XRUN) mono $(EXE)

.PHONY: build test run
